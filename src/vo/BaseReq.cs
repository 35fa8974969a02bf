namespace file_runner.vo
{
    //各处理器请求的基类
    public class BaseReq
    {
    }
}
