// Stand-in replacement for the real-name identity-check web service (the real one cannot be had here):
// POST /idenAuthentication with form fields idNo and name and "Authorization: APPCODE ..." checks a
// resident ID number (GB 11643) and answers in the flat JSON shape ChinaID/ChinaIdTest read.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("IDENTITY_SERVICE_PORT") ?? "8089";
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Identity service stand-in listening on http://127.0.0.1:{port}/idenAuthentication");
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
while (true)
{
    var ctx = listener.GetContext();
    var req = ctx.Request;
    var auth = req.Headers["Authorization"] ?? "";
    string body = "";
    int status = 200;
    if (req.Url.AbsolutePath != "/idenAuthentication")
    {
        status = 404;
    }
    else if (req.HttpMethod != "POST")
    {
        status = 405;
    }
    else if (!auth.StartsWith("APPCODE ") || auth.Length <= 8)
    {
        status = 401;
    }
    else
    {
        var form = new Dictionary<string, string>();
        foreach (var pair in new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd().Split('&'))
        {
            var kv = pair.Split('=', 2);
            form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
        }
        body = JsonSerializer.Serialize(Check(form.GetValueOrDefault("name", ""), form.GetValueOrDefault("idNo", "").ToUpperInvariant()), json);
    }
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {req.HttpMethod} {req.Url.PathAndQuery} -> {status} {body}");
    var bytes = Encoding.UTF8.GetBytes(body);
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = "application/json; charset=utf-8";
    ctx.Response.ContentLength64 = bytes.Length;
    ctx.Response.OutputStream.Write(bytes);
    ctx.Response.Close();
}

static Dictionary<string, string> Check(string name, string id)
{
    var answer = new Dictionary<string, string> { ["name"] = name, ["idNo"] = id };
    void Fail(string code, string message)
    {
        answer["respCode"] = code;
        answer["respMessage"] = message;
    }
    var today = DateTime.Today;
    if (string.IsNullOrWhiteSpace(name))
    {
        Fail("1", "姓名不能为空 / name is empty");
    }
    else if (id.Length != 18 || !id[..17].All(char.IsAsciiDigit) || !(char.IsAsciiDigit(id[17]) || id[17] == 'X'))
    {
        Fail("2", "身份证号格式错误 / the ID number must be 17 digits and a check digit (0-9 or X)");
    }
    else if (!DateTime.TryParseExact(id[6..14], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var born) || born > today)
    {
        Fail("3", "出生日期无效 / invalid birth date");
    }
    // GB 11643 check digit: weights 2^(17-i) mod 11 = 7,9,10,5,8,4,2,1,6,3,7,9,10,5,8,4,2; sum mod 11 picks it.
    else if ("10X98765432"[id[..17].Select((c, i) => (c - '0') * ((1 << (17 - i)) % 11)).Sum() % 11] != id[17])
    {
        Fail("4", "身份证号校验码错误 / wrong check digit");
    }
    else
    {
        int age = today.Year - born.Year - (born.AddYears(today.Year - born.Year) > today ? 1 : 0);
        answer["respCode"] = "0";
        answer["respMessage"] = "success";
        answer["areaCode"] = id[..6];
        answer["province"] = Provinces.GetValueOrDefault(id[..2]);
        answer["birthday"] = id[6..14];
        answer["sex"] = (id[16] - '0') % 2 == 1 ? "男" : "女";
        answer["age"] = age.ToString();
    }
    return answer;
}

partial class Program
{
    static readonly Dictionary<string, string> Provinces = new()
    {
        ["11"] = "北京市", ["12"] = "天津市", ["13"] = "河北省", ["14"] = "山西省", ["15"] = "内蒙古自治区",
        ["21"] = "辽宁省", ["22"] = "吉林省", ["23"] = "黑龙江省", ["31"] = "上海市", ["32"] = "江苏省",
        ["33"] = "浙江省", ["34"] = "安徽省", ["35"] = "福建省", ["36"] = "江西省", ["37"] = "山东省",
        ["41"] = "河南省", ["42"] = "湖北省", ["43"] = "湖南省", ["44"] = "广东省", ["45"] = "广西壮族自治区",
        ["46"] = "海南省", ["50"] = "重庆市", ["51"] = "四川省", ["52"] = "贵州省", ["53"] = "云南省",
        ["54"] = "西藏自治区", ["61"] = "陕西省", ["62"] = "甘肃省", ["63"] = "青海省", ["64"] = "宁夏回族自治区",
        ["65"] = "新疆维吾尔自治区", ["71"] = "台湾省", ["81"] = "香港特别行政区", ["82"] = "澳门特别行政区",
    };
}
