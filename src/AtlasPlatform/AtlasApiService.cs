// AtlasApiService — client of the Atlas online API (AI questions, newest version)
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace AtlasPlatform
{
    /// <summary>
    /// The API's base address comes from the AtlasApiBase app setting (the .exe.config beside the
    /// program). Every call answers instead of throwing.
    /// </summary>
    public static class AtlasApiService
    {
        static string BaseUrl { get { return (ConfigurationManager.AppSettings["AtlasApiBase"] ?? "").TrimEnd('/') + "/"; } }

        /// <summary>ถาม AI — ส่ง license key, คำถาม และบริบท; ล้มเหลวได้ Success=false พร้อมข้อความ</summary>
        public static AtlasAiResult AskAtlasAi(string licKey, string message, string context)
        {
            try
            {
                var s = new JavaScriptSerializer();
                string body = s.Serialize(new Dictionary<string, string> { { "licKey", licKey ?? "" }, { "message", message ?? "" }, { "context", context ?? "" } });
                string json;
                using (var wc = new WebClient { Encoding = Encoding.UTF8 })
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                    json = wc.UploadString(BaseUrl + "ai/ask", body);
                }
                var d = s.Deserialize<Dictionary<string, object>>(json);
                object v;
                return new AtlasAiResult
                {
                    Success = d.TryGetValue("success", out v) && Convert.ToBoolean(v),
                    Reply = d.TryGetValue("reply", out v) ? Convert.ToString(v) : "",
                    CreditsLeft = d.TryGetValue("creditsLeft", out v) ? Convert.ToInt32(v) : 0,
                    Error = d.TryGetValue("error", out v) ? Convert.ToString(v) : ""
                };
            }
            catch (Exception ex) { return new AtlasAiResult { Success = false, Reply = "", Error = ex.Message }; }
        }

        /// <summary>เวอร์ชันล่าสุดของ app id นี้ — null เมื่อไม่มีคำตอบ</summary>
        public static string LatestVersion(string appId)
        {
            try
            {
                string json;
                using (var wc = new WebClient { Encoding = Encoding.UTF8 })
                    json = wc.DownloadString(BaseUrl + "version?app=" + Uri.EscapeDataString(appId ?? ""));
                object v;
                var d = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
                return d != null && d.TryGetValue("version", out v) ? Convert.ToString(v) : null;
            }
            catch { return null; }
        }
    }
}
