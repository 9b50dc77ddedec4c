/*
 * Application class whose start, end, error and session handlers are all empty, so it adds no
 * request behaviour beyond the typed Profile property. A static flag is set when the first
 * instance is constructed. A separate class in the __ASP namespace holds a private static method
 * that builds an instance.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace ASP
{
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class global_asax : System.Web.HttpApplication
    {
        /// <summary>
        /// Shared by every instance; it becomes true the first time any instance is constructed and
        /// is never reset.
        /// </summary>
        private static bool @__initialized;

		private void Application_Start(object sender, EventArgs e)
		{
			// 在应用程序启动时运行的代码
		}

		private void Application_End(object sender, EventArgs e)
		{
			// 在应用程序关闭时运行的代码
		}
		private void Application_Error(object sender, EventArgs e)
		{
			// 在出现未处理的错误时运行的代码
		}

		private void Session_Start(object sender, EventArgs e)
		{
			// 在新会话启动时运行的代码
		}

		private void Session_End(object sender, EventArgs e)
		{
			// 在会话结束时运行的代码。 
			// 注意: 只有在 Web.config 文件中的 sessionstate 模式设置为 InProc 时，
			// 才会引发 Session_End 事件。如果会话模式
			// 设置为 StateServer 或 SQLServer，则不会引发该事件。

		}

        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // The cast throws if the configured profile is not a DefaultProfile.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        public global_asax() {
            if ((global_asax.@__initialized == false)) {
                global_asax.@__initialized = true;
            }
        }
    }
}

namespace __ASP {
[global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    internal class FastObjectFactory_ralnelia_blog {
        
        private FastObjectFactory_ralnelia_blog() {
        }
        
        private static object Create_ASP_global_asax() {
            return new global::ASP.global_asax();
        }
    }
}
