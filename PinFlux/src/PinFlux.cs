/*
 * Holds process-wide settings and helpers that the forms share. It picks a random WebProxy from a
 * newline-separated list, builds paths beside the executable and under roaming application data,
 * fetches web pages into result dictionaries, and loads a language JSON file into dynamic terms.
 * IsFeatureAllowed keeps per-feature daily use counts through FreeUseManager, taking its date from
 * an online UTC clock on the first check of a day. When a check returns false, callers can show
 * ShowUpgradeMessage. Static fields such as Wait, Taskchief, Language and dictOAuth are shared
 * state that any form can reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using PinFlux.Classes;
using PinFlux.Forms;
using System.Security.Cryptography;
using RestSharp;
using System.Net.Security;
using System.Net;
using Newtonsoft.Json;

namespace PinFlux
{
    /// <summary>
    /// All members are static, so every form and thread shares one copy; only dictOAuth is guarded
    /// by a lock.
    /// </summary>
    internal class Globals
    {
        public const Version CURRENT_VERSION = Version.FREE;
        public const int ELITE_ACCOUNT_COUNT = 8;
        public const int ELITE_BOARD_COUNT = 10;
        public const int ACE_ACCOUNT_COUNT = 10;
        public const int ACE_BOARD_COUNT = 15;
        public static int MaxJsonLength = 50000000;

        public static wait Wait;
        public static bool cancelled = false;
        public const string DATA_PATH = "\\";
        public const string DB_NAME = "pinflux2.db";
        public const string SCREEN_PATH = "\\screens\\";
        public static string CHROME_DRIVER = "chromedriver.exe";
        public const string COMPANY_NAME = "valtevia";
        public const string APP_UPDATER = "AppUpdater.exe";
        public const string APP_NAME = "Pinflux2";
        public const string ERROR_REPORTER = "ErrorReporter.exe";
        public static string ConsumerKey = "";
        public static string ConsumerSecret = "";
        public static bool IsError = false;
        public static string ErrorName = "No Error";
        public static Supervisor Taskchief;
        public static Language Language;
        public static string LANGUAGES_PATH = "\\langs\\";
        public const int DATABASE_VERSION = 9;
        public static ManageBoard ManageBoard;
        public static LogIn LogIn;
        public static Proxy Proxy;
        public static PinterestAppDetails PinterestAppDetails;
        public static string GOOD_CODE = "GOOD_CODE_PLACEHOLDER";
        public static string SECRET_CODE = "SECRET_CODE_PLACEHOLDER";

        /// <summary>
        /// Null until the first limited feature check, so that first check always queries the
        /// online clock.
        /// </summary>
        private static DateTime? lastExecutionTime = null;

        public enum Version { ELITE = 2, PRO = 3, ACE = 4, AGENCY = 5, FREE = 6 }

        public static int Pins = 0;

        public static int followerusers = 0;

        public static Pinterest.AppDetail lastApp = null;
        /// <summary>
        /// Keyed by AppID; RemoveAuth takes oAuthLock before changing it, so other writers need
        /// the same lock to stay consistent.
        /// </summary>
        public static Dictionary<string, Pinterest.AppDetail> dictOAuth = new Dictionary<string, Pinterest.AppDetail>();
        private static readonly object oAuthLock = new object();

        /// <summary>
        /// Does nothing if ShowWait was never called, because Wait is still null.
        /// </summary>
        public static void HideWait() 
        {
            if(Wait != null)
                Wait.Close();
        }

        public static void ShowWait()
        {
            // ShowDialog is modal, so the caller blocks here until the form is closed.
            Wait = new wait();
            Wait.ShowDialog();
        }

        public static void RemoveAuth(Pinterest.AppDetail auth)
        {
            lock (oAuthLock)
            {
                if (dictOAuth.ContainsKey(auth.AppID))
                    dictOAuth.Remove(auth.AppID);
            }
        }

        /// <summary>
        /// Each line is host:port, optionally followed by (user|pass), and one non-blank line is
        /// chosen at random on every call. For example "proxyhost:8080(user|secret)" gives host
        /// proxyhost, port 8080 and credentials user/secret.
        /// </summary>
        public static System.Net.WebProxy GetProxy(string proxy)
        {
            // Splitting on \n leaves any \r from Windows line endings on each entry; the Trim
            // below removes it.
            string[] arrProxy = proxy.Split('\n');
            List<string> lstProxy = new List<string>();
            foreach (string s in arrProxy)
            {
                lstProxy.Add(s);
            }
            while (lstProxy.Count > 0)
            {
                int rnd = new Random().Next(lstProxy.Count);
                string p = lstProxy[rnd].Trim();
                lstProxy.RemoveAt(rnd);

                if (!string.IsNullOrEmpty(p))
                {

                    string strUser = "";
                    string strPass = "";

                    if (p.Contains("(") && p.EndsWith(")"))
                    {
                        // Keeps the text between the first ( and the trailing ), splits it on |,
                        // and then cuts the host part back to before the (. A user with no
                        // password gets an empty one.
                        string s = p.Substring(p.IndexOf("(") + 1);
                        s = s.Substring(0, s.Length - 1);
                        var cred = s.Split(new char[]{ '|' }, StringSplitOptions.None);
                        strUser = cred[0];
                        strPass = cred.Length > 1 ? cred[1] : "";
                        p = p.Substring(0, p.IndexOf("("));
                    }

                    string[] strp = p.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    System.Net.WebProxy prox = new System.Net.WebProxy();
                    // With no port the whole text is passed as the address; otherwise the second
                    // part must be an integer, or Convert.ToInt32 throws.
                    if (strp.Count() == 1)
                        prox = new System.Net.WebProxy(strp[0], false);
                    else
                        prox = new System.Net.WebProxy(strp[0], Convert.ToInt32(strp[1]));


                    // Credentials are attached only when the entry carried a user name.
                    if (!string.IsNullOrEmpty(strUser))
                    {
                        prox.Credentials = new System.Net.NetworkCredential(strUser, strPass);
                    }
                    return prox;
                }
            }
            // Reached when every line is blank after trimming; the result has no address.
            return new System.Net.WebProxy();
            
        }




        /// <summary>
        /// Returns an empty credential rather than null when user is empty, so callers can always
        /// assign the result.
        /// </summary>
        public static System.Net.NetworkCredential GetNetworkCredential(string user, string pass)
        {
            if(!string.IsNullOrEmpty(user))
                return new System.Net.NetworkCredential(user, pass);
            return new System.Net.NetworkCredential();
        }

        /// <summary>
        /// Each call creates a new Supervisor and replaces Taskchief; the earlier instance is not
        /// stopped here.
        /// </summary>
        public static void StartAutoTasks()
        {
            Taskchief = new Supervisor();
            Taskchief.Start();
            
        }


        /// <summary>
        /// Calls CreateAppDataPath before returning. The folder string is built here and in
        /// CreateAppDataPath in the same way, so both must change together.
        /// </summary>
        public static string GetAppDataPath()
        {
                if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\valtevia\\Pinflux2"))
                {
                    CreateAppDataPath();
                }
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\valtevia\\Pinflux2";
        }

        /// <summary>
        /// Creates the company folder and then the app folder under roaming application data,
        /// skipping any level that already exists.
        /// </summary>
        public static void CreateAppDataPath()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!Directory.Exists(appData + "\\valtevia"))
            {
                Directory.CreateDirectory(appData + "\\valtevia");
            }

            if (!Directory.Exists(appData + "\\valtevia\\Pinflux2"))
            {
                Directory.CreateDirectory(appData + "\\valtevia\\Pinflux2");
            }
        }

        public static string GetScreenFileText(string filename)
        {
            // Throws if the file is absent from the screens folder, unlike GetWebPageData, which
            // reports failures in its result.
            return File.ReadAllText(Path.GetDirectoryName(Application.ExecutablePath) + SCREEN_PATH + filename);
        }

        public static string GetFilePath(string filename)
        {
            return Path.GetDirectoryName(Application.ExecutablePath) + SCREEN_PATH + filename;
        }

        public static string GetAppPath()
        {
            return Path.GetDirectoryName(Application.ExecutablePath);
        }

        

        /// <summary>
        /// On success, result is true and content holds the trimmed body. On a WebException, result
        /// is false, content holds the response headers if a response arrived (else an empty
        /// string), and error holds a fixed message. Other exception types propagate.
        /// </summary>
        public static Dictionary<string, object> GetWebPageData(string strURL)
        {
            System.IO.StreamReader responseStream = null;

            string strResponse;
            try
            {
                System.Net.HttpWebRequest request;
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(strURL);
                request.Method = "GET";
                // Error status codes such as 404 or 500 make GetResponse throw a WebException,
                // which the catch below turns into a false result.
                responseStream = new System.IO.StreamReader(request.GetResponse().GetResponseStream());
                strResponse = responseStream.ReadToEnd().Trim();
                return new Dictionary<string, object>() { { "result", true }, { "content", strResponse } };
            }      
            catch (System.Net.WebException exc)
            {
                return new Dictionary<string, object>() { { "result", false }, { "content", exc.Response != null ? exc.Response.Headers.ToString() : "" }, { "error", "There was an error fetching data from the network." } };
            }
            finally
            {
                // Runs on both paths, so the reader is closed whether or not the read succeeded.
                if (responseStream != null)
                    responseStream.Close();
            }
        }

        /// <summary>
        /// MaxJsonLength is raised to the longest input seen so far.
        /// </summary>
        public static Dictionary<string, object> SerializeJSON(string data)
        {
            if (data.Length > MaxJsonLength)
            {
                MaxJsonLength = data.Length;
            }

            object des = new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = Globals.MaxJsonLength }.DeserializeObject(data);
            // A top-level JSON true or false returns an empty dictionary instead of being cast.
            if (des.GetType() != typeof(Boolean))
            {
                return (Dictionary<string, object>)des;
            }

            return new Dictionary<string, object>();
        }

        /// <summary>
        /// useCount is the daily limit for feature, and zero always denies. Each allowed call adds
        /// one to the stored count, so with a limit of 3 the first three calls on a day return true
        /// and the fourth returns false.
        /// </summary>
        public static bool IsFeatureAllowed(string feature, int useCount)
        {
            bool canUseFeature = false;
            DateTime now = DateTime.Now;

            if (0 == useCount)
            {
                return canUseFeature;
            }
            // Only the first check in the process, or the first on a new date, asks the online
            // clock. Later checks that day keep DateTime.Now, while lastExecutionTime holds the
            // value the online clock returned.
            if (!lastExecutionTime.HasValue || lastExecutionTime.Value.Date != now.Date)
            {

                now = GetCurrentTimeFromAPI();
                lastExecutionTime = now;
            }

            //Retrive feature
            FreeUseManager.FreeUse fu = FreeUseManager.GetFreeUse(feature);

            //add new feature
            if (null == fu)
            {
                // The first use of a feature is stored with a count of 1 and allowed.
                fu = new FreeUseManager.FreeUse();
                fu.DateUsed = now;
                fu.Feature = feature;
                fu.UseCount = 1;
                FreeUseManager.Add(fu);
                canUseFeature = true;
            }
            else if (fu.DateUsed.Date == now.Date)
            {
                //imposed limits
                if (fu.UseCount < useCount)
                {
                    // A count below the limit is incremented and saved with the new time. Once the
                    // count reaches useCount, the call is denied and nothing is written.
                    fu.UseCount = fu.UseCount + 1;
                    fu.DateUsed = now;
                    FreeUseManager.Update(fu);
                    canUseFeature = true;
                }
                else
                {
                    canUseFeature = false;
                }
            }
            else if (fu.DateUsed.Date != now.Date)
            {
                // A stored date from an earlier day resets the count to zero before the limit
                // check, so the first call on a new day is saved as 1.
                fu.UseCount = 0;
                if (fu.UseCount < useCount)
                {
                    fu.UseCount = fu.UseCount + 1;
                    fu.DateUsed = now;
                    FreeUseManager.Update(fu);
                    canUseFeature = true;
                }
                else
                {
                    canUseFeature = false;
                }
            }
             else
            {
                canUseFeature = false;
            }
            return canUseFeature;
        }

        /// <summary>
        /// Reads the dateTime field of the online UTC time reply. An empty reply, or one without
        /// that field, falls back to the local clock; an unparsable value makes DateTime.Parse
        /// throw.
        /// </summary>
        private static DateTime GetCurrentTimeFromAPI()
        {
            ServicePointManager.Expect100Continue = true;
            // These ServicePointManager settings apply to every later web request in the process,
            // not just this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

            var client_Gap = new RestClient("https://timeapi.io/api/Time/current/zone?timeZone=utc");
            var request_Gap = new RestRequest(Method.GET);
            IRestResponse response_Gap = client_Gap.Execute(request_Gap);

            if (response_Gap != null && response_Gap.Content != null)
            {
                Dictionary<string, string> res_Details_Gap = JsonConvert.DeserializeObject<Dictionary<string, string>>(response_Gap.Content);

                if (res_Details_Gap != null && res_Details_Gap.ContainsKey("dateTime"))
                {
                    return DateTime.Parse(res_Details_Gap["dateTime"]);
                }
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Shows a Yes/No warning. Only on Yes does it open the upgrade page through the shell, so
        /// the default browser handles the address.
        /// </summary>
        public static void ShowUpgradeMessage() {
            if (System.Windows.Forms.MessageBox.Show("Would you like to remove limits by upgrading?", "Today's Limit Exceeded!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = ("https://upgrade.example"),
                    UseShellExecute = true
                });
            }
        }

        /// <summary>
        /// Behaves like the overload above, but uses text and a title supplied by the caller.
        /// </summary>
        public static void ShowUpgradeMessage(string message, string heading)
        {
            if (System.Windows.Forms.MessageBox.Show(message, heading, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = ("https://upgrade.example"),
                    UseShellExecute = true
                });
            }
        }
    }

    public class Language 
    {
        public enum Lang { en = 1, es = 2, de = 3, hi = 4}

        private string _langJson;
        private Lang _currentLanguage;
        private dynamic _terms;

        public Lang CurrentLanguage
        {
            get
            {
                return _currentLanguage;
            }
        }

        public dynamic Terms
        {
            get
            {
                return _terms;
            }
        }

        /// <summary>
        /// The enum name is used as both folder and file name, so Lang.de reads langs\de\de.json. A
        /// missing file makes the constructor throw.
        /// </summary>
        public Language(Lang lng)
        {
            _currentLanguage = lng;
            string filePath = Globals.GetAppPath() + Globals.LANGUAGES_PATH + lng.ToString() + "\\" + lng.ToString() + ".json";
            _langJson = System.IO.File.ReadAllText(filePath);
            // Terms is a JObject used through dynamic, so keys are resolved at run time rather
            // than checked by the compiler.
            _terms = Newtonsoft.Json.Linq.JObject.Parse(_langJson);
        }



    }

    /// <summary>
    /// Plain data holder for follow settings. MinimumGap is kept as a string, and Keywords stays
    /// null until assigned.
    /// </summary>
    public class FollowInformation
    {
        public int ID;
        public Boolean AutomaticallyFollow;
        public string MinimumGap;
        public int AccountID;
        public List<string> Keywords;
         
    }

   
}
