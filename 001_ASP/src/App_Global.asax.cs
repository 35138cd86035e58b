/*
 * Handles application and session lifecycle events. Each new session gets its own PtypeDt object
 * and copies the configured connection string both into the session and into the SQL helper's
 * shared server connection string. Ending any session clears App.dt. The other lifecycle handlers
 * are empty.
 */
namespace ASP {
    using System;
    using System.Web;
    
    
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class global_asax : System.Web.HttpApplication {
        
        private static bool @__initialized;
        
        private void Application_Start(object sender, System.EventArgs e) {
        }
        
        private void Application_End(object sender, System.EventArgs e) {
        }
        
        private void Application_Error(object sender, System.EventArgs e) {
        }
        
        private void Session_Start(object sender, System.EventArgs e) {
			// The "PtypeDt" key holds a separate instance for each session, so changes made in one
			// session do not reach another.
			Session.Add("PtypeDt",new MobileClassLibrary.PtypeDt());
			// 配置文件中的服务器及登录部分（constr，以 "Initial Catalog=" 结尾），供 App.GetConStr 和 SQL 帮助类使用；
			// 每个新会话重新读取，新配置即可生效
			Session["sysconstr"] = DBUtility.DbHelperSQL.ServerConnectionString = UserConfig.ConnectionString;
        }
        
        private void Session_End(object sender, System.EventArgs e) {
			// App.dt is reached through the type name, so it is shared; one session ending clears
			// it for every session still running.
			App.dt=null;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global_asax() {
            if ((ASP.global_asax.@__initialized == false)) {
                ASP.global_asax.@__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
    }
}


namespace __ASP {
    internal class FastObjectFactory_app_global_asax {
        
        private FastObjectFactory_app_global_asax() {
        }
        
        /// <summary>
        /// Returns a new application instance on every call, with no caching.
        /// </summary>
        private static object Create_ASP_global_asax() {
            return new ASP.global_asax();
        }
    }
}
