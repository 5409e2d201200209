/*
 * Checks a name and ID number through a remote identity service and lets the player into the main
 * menu on success. The screen unlocks its confirm button once both fields look filled, and
 * ConfirmID passes the text to the static MainRequest. MainRequest posts a form body, parses the
 * JSON reply into Response, and then either shows a popup or stores an age flag in PlayerPrefs and
 * opens the main menu. MainRequest reaches the screen only through the static instance set in
 * OnEnable. FileUtils stores each reply in a new file.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.Globalization;

public class ChinaID : UIScreen {
    [Serializable]
    public class Response {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("idNo")]
        public string idNo { get; set; }

        [JsonProperty("respMessage")]
        public string respMessage { get; set; }

        [JsonProperty("respCode")]
        public string respCode { get; set; }

        [JsonProperty("province")]
        public string province { get; set; }

        [JsonProperty("city")]
        public string city { get; set; }

        [JsonProperty("county")]
        public string county { get; set; }

        [JsonProperty("birthday")]
        public string birthday { get; set; }

        [JsonProperty("sex")]
        public string sex { get; set; }

        [JsonProperty("age")]
        public string age { get; set; }


        public override string ToString() {
            return new StringBuilder()
                .AppendLine("name: " + name)
                .AppendLine("idNo: " + idNo)
                .AppendLine("respMessage: " + respMessage)
                .AppendLine("respCode: " + respCode)
                .AppendLine("province: " + province)
                .AppendLine("city: " + city)
                .AppendLine("county: " + county)
                .AppendLine("birthday: " + birthday)
                .AppendLine("sex: " + sex)
                .AppendLine("age: " + age)
                .ToString();
        }
    }
    /// <summary>
    /// Holds the last enabled ChinaID; the static MainRequest uses it only for popups and skips
    /// them while it is null.
    /// </summary>
    private static ChinaID instance;
    public static ChinaID Instance {
        get {
            return instance;
        }
    }

    [SerializeField]
    GameObject popUp = default;
    [SerializeField]
    Text respMessage = default;
    [SerializeField]
    InputField inputField_name = default;
    [SerializeField]
    InputField inputField_ID = default;
    [SerializeField]
    Button confirm_Button = default;

    // 模块域名与ResourcePath
    private static readonly string host = Environment.GetEnvironmentVariable("IDENTITY_SERVICE_URL") ?? "https://idenauthen.market.alicloudapi.com";
    private const string path = "/idenAuthentication";
    private const string method = "POST";

    const string appcode = "YOUR_APPCODE";
    const string appSecret = "YOUR_APP_SECRET";
    const string appKey = "YOUR_APP_KEY";

    public override void On() {
        base.On();
    }

    public override void Off() {
        base.Off();
    }
    /// <summary>
    /// Both listeners ignore the new text and rerun EnterName, which rereads both fields; confirm
    /// stays locked until then.
    /// </summary>
    private void OnEnable() {
        instance = this;
        popUp.SetActive(false);
        confirm_Button.interactable = false;
        inputField_name.onValueChanged.AddListener(a => EnterName());
        inputField_ID.onValueChanged.AddListener(a => EnterName());
    }
    /// <summary>
    /// The name needs one character and the ID at least 15; e.g. name "A" with an 18-character ID
    /// enables confirm, while a 14-character ID does not. Content is not checked.
    /// </summary>
    public void EnterName() {
        string username = inputField_name.text;
        string UserID = inputField_ID.text;

        if(username.Length > 0 && UserID.Length > 14) {
            confirm_Button.interactable = true;
        }
        else {
            confirm_Button.interactable = false;
        }
        
    }

    /// <summary>
    /// The ID goes first and the name second, matching MainRequest's parameter order.
    /// </summary>
    public void ConfirmID() {
        MainRequest(inputField_ID.text, inputField_name.text);
    }

    /// <summary>
    /// Runs synchronously, so the caller waits until the server answers or the request fails.
    /// </summary>
    static void MainRequest(string id, string name) {
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            if(Instance != null) {
                Instance.ShowPopUp("网络不给力");
                UnityEngine.Debug.LogWarning("NO INTERNET CONNECTION");
                return;
            }
            return;
        }
        UnityEngine.Debug.LogWarning("TRY CONNECT TO SERVER");
        string querys = "";
        // The form body carries both fields as given; querys is empty, so no query string is
        // appended.
        string bodys = $"idNo={id}&name={name}";
        string url = host + path;

        HttpWebRequest httpRequest = null;
        HttpWebResponse serverResponse = null;

        if(0 < querys.Length) {
            url = url + "?" + querys;
        }

        if(host.Contains("https://")) {
            // ServicePointManager's callback is process-wide, so it also governs later HTTPS
            // requests.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
            httpRequest = (HttpWebRequest) HttpWebRequest.CreateDefault(new Uri(url));
            UnityEngine.Debug.LogWarning("(host Contains(https://)");
        }
        else {
            httpRequest = (HttpWebRequest) WebRequest.Create(url);
            UnityEngine.Debug.LogWarning("(host NOT Contains(https://)");
        }

        httpRequest.Method = method;
        httpRequest.Headers.Add("Authorization", "APPCODE " + appcode);

        httpRequest.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
        UnityEngine.Debug.LogWarning("httpRequest. Method, Headers, ContentType ");

        // An error status still throws, but its WebException carries the response, so respCode and
        // respMessage are read on error statuses too. On connection failures, also while the body
        // is written, ex.Response is null, which leads to the empty-response branch.
        try {
            // The body must be written and its stream closed before GetResponse sends the request.
            if(0 < bodys.Length) {
                byte[] data = Encoding.UTF8.GetBytes(bodys);
                using(Stream stream = httpRequest.GetRequestStream()) {
                    stream.Write(data, 0, data.Length);
                }
                UnityEngine.Debug.LogWarning("0 < bodys.Length");
            }
            UnityEngine.Debug.LogWarning(string.Join(", ", httpRequest.Headers.AllKeys));

            serverResponse = (HttpWebResponse) httpRequest.GetResponse();
        }
        catch(WebException ex) {
            serverResponse = (HttpWebResponse) ex.Response;
        }

        if(serverResponse == null) {
            UnityEngine.Debug.LogWarning("Server Response is empty 服务器响应为空");
            if(Instance != null) {
                Instance.ShowPopUp("服务器响应为空");
            }
            return;
        }

        UnityEngine.Debug.LogWarning(serverResponse.ToString());
        Debug.Log(serverResponse.StatusCode);
        Debug.Log(serverResponse.Method);
        Debug.Log(serverResponse.Headers);

        // Reads the full body as UTF-8, then closes the response to free the connection.
        string serverResponceObject = new StreamReader(serverResponse.GetResponseStream(), Encoding.GetEncoding("utf-8")).ReadToEnd();
        serverResponse.Close();
        UnityEngine.Debug.LogWarning(serverResponceObject);
        
        UnityEngine.Debug.LogWarning("serverResponceObject DESERIALIZE OBJECT");
        Response fromServer = null;
        try {
            // JSON nulls are skipped, so those properties stay null.
            var settings = new JsonSerializerSettings() {
                Culture = CultureInfo.GetCultureInfo("zh-Hans"),
                NullValueHandling = NullValueHandling.Ignore
            };
            fromServer = JsonConvert.DeserializeObject<Response>(serverResponceObject, settings);
            // Only the answer's code and message go to a new file, not the name, ID number,
            // birthday or region. A body that does not parse is written whole below.
            FileUtils.SaveString(fromServer?.respCode + " " + fromServer?.respMessage);
        }
        catch(Exception e) {
            // Invalid JSON leaves fromServer null, which leads to the empty-response popup below.
            UnityEngine.Debug.LogError("Failed to deserialize response json string: \n " + serverResponceObject);
            FileUtils.SaveString(serverResponceObject);
        }

        UnityEngine.Debug.LogWarning(string.Format("DESERIALIZE OBJECT COMPLITE:\n {0}", fromServer));
        
        if(fromServer != null) {
            UnityEngine.Debug.LogWarning($"(serverResponceObject != null");

            UnityEngine.Debug.LogError(fromServer.respMessage);
            UnityEngine.Debug.LogError(fromServer.respCode);

            // Success means respCode parses to 0: "0" and "00" both pass, while a missing or text
            // code goes to the popup branch.
            if(int.TryParse(fromServer.respCode, out int respCode) && respCode == 0) {
                UnityEngine.Debug.LogError($"age= " + fromServer.age);

                // Ages 18 and over store 18 under PlayerPrefs key "ID"; any other age, even a
                // missing or non-numeric one, stores 5 and starts Timer, e.g. "17" gives 5. Both
                // paths then open the main menu.
                if(int.TryParse(fromServer.age, out int serverAge) && serverAge >= 18) {
                    PlayerPrefs.SetInt("ID", 18);
                }
                else {
                    PlayerPrefs.SetInt("ID", 5);
                    Timer.Instance.StartTimer();
                }

                UIController.ShowWindow(EUIType.MainMenuScreen);
            }
            else {
                // A failure reply with no message shows nothing.
                if(Instance != null && fromServer.respMessage != null) {
                    Instance.ShowPopUp(fromServer.respMessage);
                }
            }
        }
        else {
            // Also reached for a body of just "null", which deserializes to null.
            UnityEngine.Debug.LogWarning("Server Response is empty 服务器响应为空");
            if(Instance != null) {
                Instance.ShowPopUp("服务器响应为空");
            }
        }
    }

    public void ConfirmButton() {

        popUp.SetActive(false);
    }

    public void ShowPopUp(string s) {
        respMessage.text = s;
        popUp.SetActive(true);
    }
    /// <summary>
    /// Accepts a certificate only when no SSL policy error was reported, so a name mismatch or
    /// untrusted chain fails the request and MainRequest shows the empty-response popup.
    /// </summary>
    public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) {
        return errors == SslPolicyErrors.None;
    }
}
/// <summary>
/// Files go to a Saves folder under persistentDataPath, which is created on first write.
/// </summary>
public static class FileUtils {
    public static readonly string SavePath = Path.Combine(Application.persistentDataPath, "Saves");
    /// <summary>
    /// A new GUID name on each call means every save becomes a separate .dat file.
    /// </summary>
    public static void SaveString(string data) {
        SaveString(string.Format("{0}.dat", Guid.NewGuid()), data);

    }
    /// <summary>
    /// An existing file of the same name is replaced; any exception is logged and not rethrown.
    /// </summary>
    public static void SaveString(string fileName, string data) {
        try {
            if(!Directory.Exists(SavePath)) {
                Directory.CreateDirectory(SavePath);
            }

            File.WriteAllText(Path.Combine(SavePath, fileName), data);

            Debug.Log("String - " + data + " saved at " + SavePath + ".Name - " + fileName);
        }
        catch(Exception e) {
            Debug.LogError("Failed to save " + data + " at " + SavePath);
        }
    }
}
