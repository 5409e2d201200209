/*
 * Sends one two-factor identity check (ID number plus name) to a remote HTTP service when the
 * component starts, and logs what comes back. Test builds a POST request with an APPCODE
 * authorization header and writes the form-encoded fields. It reads the reply whether the status
 * is success or error, then deserializes it into Response for logging. For HTTPS hosts,
 * CheckValidationResult is installed as the process-wide certificate callback. Upload is a
 * coroutine alternative that posts through UnityWebRequest and only logs whether the transfer
 * succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;


public class ChinaIdTest: MonoBehaviour
{

    private const string appcode = "YOUR_APPCODE";
    private const string appSecret = "YOUR_APP_SECRET";
    private const string appKey="YOUR_APP_KEY";

    private string TestName = "张三";
    private string TestID = "110101199001011234";


    /// <summary>
    /// Taken from the IDENTITY_SERVICE_URL environment variable when it is set, otherwise from the
    /// fixed default; its scheme decides in Test whether the certificate callback is installed.
    /// </summary>
    private static readonly string host = Environment.GetEnvironmentVariable("IDENTITY_SERVICE_URL") ?? "https://idenauthen.market.alicloudapi.com";
    //身份证实名认证2要素验证地址
    private const string path = "/idenAuthentication";
    //post/get
    private const string method = "POST";


    void Start()
    {
        Test();
       
    }

    private void Test()
    {
        string bodys = "";
        string url = host + path;
        HttpWebRequest httpRequest = null;
        HttpWebResponse httpResponse = null;

        // The same idNo and name pair is sent twice: appended to the URL as a query string below,
        // and written as the form-encoded request body.
        bodys = "idNo=" + TestID + "&name=" + TestName;



        if (0 < bodys.Length)
        {
            url = url + "?" + bodys;
        }

        if (host.Contains("https://"))
        {
            // ServicePointManager's callback is static, so it applies to every later
            // HttpWebRequest in the process, not just this one.
            ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
            httpRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
        }
        else
        {
            httpRequest = (HttpWebRequest)WebRequest.Create(url);
        }

        httpRequest.Method = method;

        httpRequest.Headers.Add("Authorization", "APPCODE " + appcode);
        httpRequest.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
        try
        {
            if (0 < bodys.Length)
            {

                byte[] data = Encoding.UTF8.GetBytes(bodys);
                using (Stream stream = httpRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            // GetResponse throws WebException for non-success status codes as well as for
            // transport failures, which is why the catch recovers the response from the exception.
            httpResponse = (HttpWebResponse)httpRequest.GetResponse();
        }
        catch (WebException ex)
        {
            // A WebException for an error status still carries the server's response, so error
            // bodies get read and logged too. Connection failures, also while the body is written,
            // leave it null, which is handled below.
            httpResponse = (HttpWebResponse)ex.Response;
        }

        if (httpResponse == null)
        {
            Debug.LogWarning("No response from server");
            return;
        }
       
        Debug.Log(httpResponse.StatusCode);
        Debug.Log(httpResponse.Method);
        Debug.Log(httpResponse.Headers);
        Stream st = httpResponse.GetResponseStream();
        StreamReader reader = new StreamReader(st, Encoding.GetEncoding("utf-8"));

        string content = reader.ReadToEnd();
        httpResponse.Close();
        
        Debug.LogError(content);
        // DeserializeObject returns null for an empty body, which leads to the warning branch;
        // malformed JSON throws instead and is not caught here.
        Response response = JsonConvert.DeserializeObject<Response>(content);
        if (response != null)
        {
            //error
            Debug.LogError(response.respMessage);
            //code
            Debug.LogError(response.respCode);

            int.TryParse(response.respCode, out int value);
        }
        else
        {
            Debug.LogWarning("Server Response is empty");
        }

    }


    /// <summary>
    /// Fields are matched to the service's JSON keys by name, and every value, including age and
    /// the response code, is kept as a string.
    /// </summary>
    public class Response
    {
        public string name;
        public string idNo;

        public string respMessage;
        public string respCode;

        public string province;
        public string city;
        public string county;

        public string birthday;
        public string sex;
        public string age;
    }

    /// <summary>
    /// Returning true only for SslPolicyErrors.None rejects a certificate with a name mismatch,
    /// chain problems or no certificate at all, so such requests fail with a WebException whose
    /// Response is null.
    /// </summary>
    public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
        return errors == SslPolicyErrors.None;
    }

    IEnumerator Upload()
    {
        

        string bodys = "idNo=" + TestID + "&name=" + TestName;

       
        WWWForm form = new WWWForm();
        
        form.headers.Add("Authorization", "APPCODE " + appcode);
        form.headers.Add("Authorization", "APPSECRET " + appSecret);
        form.headers.Add("Authorization", "APPKEY " + appKey);
        string url = host + path;
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            
            // Yielding SendWebRequest resumes the coroutine only after the request completes or
            // fails.
            yield return www.SendWebRequest();

            // isNetworkError covers transport failures and isHttpError covers error status codes;
            // in either case only the error text is logged and the response body is not read.
            if (www.isNetworkError || www.isHttpError)
            {

                Debug.Log(www.error);

            }
            else
            {
                Debug.Log("Form upload complete!");

            }
        }
    }
}
