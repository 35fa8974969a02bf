/*
 * Holds the default SM4 key as a constant string of 16 characters.
 */
namespace file_runner.vo
{
    public class SecretConfig
    {
        //SM4默认密钥，16字节
        public static readonly string DEFAULT_SM4_KEY = "fr-sm4-key-2026!";
    }
}
