using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace file_runner.service
{
    public class Biz
    {
        /// <summary>
        /// Stays null after construction, so lookups before assignment throw
        /// NullReferenceException.
        /// </summary>
        Dictionary<string, BaseHandler> handlersMap = null;

        public Biz()
        {
        }
    }
}
