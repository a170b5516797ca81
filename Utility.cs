/*
 * Static helpers for the web app. They cover asset address selection, organization-code paths and
 * levels, an outbound IP lookup, random captcha text and images, and rotated watermark images
 * drawn with SkiaSharp. wKey resolves a license record per request domain. It first reads a
 * dictionary cache seeded once from an encrypted local file, then falls back to a remote lookup,
 * and stores each result under every domain the record lists. OemAssets reads wKey.XCenter, so its
 * choice depends on the license service configuration. OrganPath, OrganLevel and OrganChildLength
 * share one code scheme: 2, 4 and 6 characters for the first three levels, then 3 more per level.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

public class Utility
{
    /// <summary>
    /// 微服务节点
    /// </summary>
    public static bool MicroservicesNode = Welnonex.Config.GetConfigs("MicroservicesNode", null).ToLower() == "true";
    /// <summary>
    /// Global fallback used by CdnAssets when a key has no CdnAssets setting of its own.
    /// </summary>
    public static string assetsCdn = Welnonex.Config.GetConfigs("CdnAssets");
    /// <summary>
    /// Local folder that OemAssets probes for name.png and name.jpg.
    /// </summary>
    private static string assetsPath = Welnonex.IO.PathTool.Map("wwwroot", "oem");
    /// <summary>
    /// Filled lazily by SessionEncryptKey; null means not computed yet.
    /// </summary>
    private static string cookieSafe = null;
    /// <summary>
    /// Picks an asset address in this order: the remote asset host with the oem suffix, when oem is
    /// not "xcenter" and a license service address is configured; then a local .png; then a local
    /// .jpg under wwwroot/oem; otherwise the remote host without the oem part. Local results are
    /// site-relative paths.
    /// </summary>
    public static string OemAssets(string name, string oem)
    {
        if (oem != "xcenter" && !string.IsNullOrEmpty(wKey.XCenter))
        {
            return "https://www.oem-assets.example/oem/" + name + "/" + oem;
        }
        if (Welnonex.IO.FileEx.Exists(Welnonex.IO.PathTool.JoinPath(assetsPath, name + ".png")))
        {
            return "/oem/" + name + ".png";
        }
        if (Welnonex.IO.FileEx.Exists(Welnonex.IO.PathTool.JoinPath(assetsPath, name + ".jpg")))
        {
            return "/oem/" + name + ".jpg";
        }
        return "https://www.oem-assets.example/oem/" + name;
    }
    /// <summary>
    /// Resolution order is the per-wkey CdnAssets setting (defaulting to the config value), then
    /// the static assetsCdn, then a protocol-relative "//" plus domain. For example, with nothing
    /// configured and domain "a.test" the result is "//a.test".
    /// </summary>
    public static string CdnAssets(string wkey, string domain)
    {
        string cdn = Models.Setting.Get(wkey, "CdnAssets", Welnonex.Config.GetConfigs("CdnAssets", null));
        if (string.IsNullOrEmpty(cdn))
        {
            if (string.IsNullOrEmpty(assetsCdn))
            {
                cdn = "//" + domain;
            }
            else
            {
                return assetsCdn;
            }
        }
        return cdn;
    }
    public static string WebHost(Microsoft.AspNetCore.Http.HttpRequest req)
    {
        return (req.IsHttps ? "https://" : "http://") + req.Host.ToString();
    }
    /// <summary>
    /// Computed once per process: the CookieSafe config value if set, else a lowercase MD5-based
    /// hash of the web node, web host and database connection type and name. The key therefore
    /// stays the same across restarts as long as those values do.
    /// </summary>
    public static string SessionEncryptKey
    {
        get
        {
            if (cookieSafe == null)
            {
                cookieSafe = Welnonex.Config.GetConfigs("CookieSafe", null);
                if (string.IsNullOrEmpty(cookieSafe))
                {
                    cookieSafe = Welnonex.Encryptor.Md5Encryptor16(Welnonex.XCore.WebNode + Welnonex.XCore.WebHost + Welnonex.DbConnectInfo.WLN_CONNSTR_TYPE + Welnonex.DbConnectInfo.WLN_CONNSTR_NAME).ToLower();
                }
            }
            return cookieSafe;
        }
    }
    /// <summary>
    /// Builds a display path by joining, with no separator, the names of every ancestor prefix of
    /// the code and of the code itself, looked up within wkey. Prefixes with no matching row are
    /// skipped. Example: "010203" joins the names of "01", "0102" and "010203".
    /// </summary>
    public static string OrganPath(string wkey, string organ)
    {
        using var db = new Models.MyContext();
        if (string.IsNullOrEmpty(organ))
        {
            return "";
        }
        if (organ.Length == 2)
        {
            var item = db.Organ.Where(a => a.wkey == wkey && a.id == organ.Substring(0, 2)).FirstOrDefault();
            if (item != null)
            {
                return item.name;
            }
            return "";
        }
        if (organ.Length == 4)
        {
            var o1 = db.Organ.Where(a => a.wkey == wkey && a.id == organ.Substring(0, 2)).FirstOrDefault();
            var o2 = db.Organ.Where(a => a.wkey == wkey && a.id == organ.Substring(0, 4)).FirstOrDefault();
            string path = "";
            if (o1 != null)
            {
                path += o1.name;
            }
            if (o2 != null)
            {
                path += o2.name;
            }
            return path;
        }
        if (organ.Length == 6)
        {
            var o1 = db.Organ.Where(a => a.wkey == wkey && a.id == organ.Substring(0, 2)).FirstOrDefault();
            var o2 = db.Organ.Where(a => a.wkey == wkey && a.id == organ.Substring(0, 4)).FirstOrDefault();
            var o3 = db.Organ.Where(a => a.wkey == wkey && a.id == organ.Substring(0, 6)).FirstOrDefault();
            string path = "";
            if (o1 != null)
            {
                path += o1.name;
            }
            if (o2 != null)
            {
                path += o2.name;
            }
            if (o3 != null)
            {
                path += o3.name;
            }
            return path;
        }
        // Deeper codes grow by 3 characters per level past the 6-character third level; e.g. a
        // 12-character code walks prefixes of length 6, 9 and 12.
        if (organ.Length % 3 == 0)
        {
            var o1 = db.Organ.Where(a => a.wkey == wkey && a.id == organ.Substring(0, 6)).FirstOrDefault();
            string path = "";
            if (o1 != null)
            {
                path += o1.name;
            }
            // Starts at 9 because the 6-character prefix was already added above.
            int length = 9;
            while (length <= organ.Length)
            {
                var o = db.Organ.Where(a => a.wkey == wkey && a.id == organ.Substring(0, length)).FirstOrDefault();
                if (o != null)
                {
                    path += o.name;
                }
                length += 3;
            }
            return path;
        }
        return "";
    }
    /// <summary>
    /// Level from code length: 2 gives 1, 4 gives 2, 6 gives 3, then one more level per 3
    /// characters, e.g. 9 gives 4 and 12 gives 5. Empty or null gives 0.
    /// </summary>
    public static int OrganLevel(string organ)
    {
        if (string.IsNullOrEmpty(organ))
        {
            return 0;
        }
        if (organ.Length == 2)
        {
            return 1;
        }
        if (organ.Length == 4)
        {
            return 2;
        }
        if (organ.Length == 6)
        {
            return 3;
        }
        return 3 + (organ.Length - 6) / 3;
    }
    /// <summary>
    /// Length a direct child's code has: empty gives 2, 2 gives 4, 4 gives 6, otherwise 3 more,
    /// e.g. 6 gives 9 and 9 gives 12, matching the steps in OrganLevel.
    /// </summary>
    public static int OrganChildLength(string organ)
    {
        if (string.IsNullOrEmpty(organ))
        {
            return 2;
        }
        if (organ.Length == 2)
        {
            return 4;
        }
        if (organ.Length == 4)
        {
            return 6;
        }
        return 3 + organ.Length;
    }
    /// <summary>
    /// Asks an external service for this server's public IPv4 address. The call goes either
    /// directly or through a relay given by webroxy, which defaults to a settings value.
    /// </summary>
    public static string GetOutIP(string webroxy = null)
    {
        string ip = "";
        try
        {
            if (string.IsNullOrEmpty(webroxy))
            {
                webroxy = Welnonex.Dingtalk.Settings.Webroxy;
            }
            string whost = "https://openapi.ip-service.example";
            // Without a relay the service is called directly; with one, the relay's getip path is
            // called and the X-Webroxy header below names the service host.
            string api = string.IsNullOrEmpty(webroxy) ? (whost + "/tool/getip") : (webroxy + "/webroxy/getip");
            var handler = new System.Net.Http.HttpClientHandler();
            using (var hc = new System.Net.Http.HttpClient(handler))
            {
                var requestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, api);
                if (!string.IsNullOrEmpty(webroxy))
                {
                    // Strips the scheme and slashes so the header carries only the host name.
                    whost = whost.Substring(whost.IndexOf("://") + 3).Trim('/').Trim();
                    requestMessage.Headers.TryAddWithoutValidation("X-Webroxy", whost);
                }
                // Blocks until both the send and the body read finish. Any exception from the
                // request or the read lands in the empty catch and leaves ip empty.
                hc.SendAsync(requestMessage).ContinueWith(requestTask =>
                {
                    requestTask.Result.Content.ReadAsStringAsync().ContinueWith(readTask => ip = readTask.Result).Wait();
                }).Wait();
            }
        }
        catch
        {
        }
        // Only a well-formed IPv4 string is returned; anything else yields the fixed failure text.
        if (Welnonex.Text.StringUtil.IsIPv4(ip))
            return ip;
        return "获取失败!!!!";
    }
    /// <summary>
    /// Builds a code of VcodeNum characters drawn with a cryptographic RNG from a set that leaves
    /// out 0, 1, l, o and O. If two consecutive draws hit the same index, the whole code is
    /// restarted, so the same array slot never appears twice in a row. VcodeNum of 0 or less
    /// returns an empty string.
    /// </summary>
    public static string VerifyCode(int VcodeNum)
    {
        string[] VcodeStr = "2,3,4,5,6,7,8,9,a,b,c,d,e,f,g,h,i,j,k,m,n,p,q,r,s,t,u,v,w,x,y,z,A,B,C,D,E,F,G,H,I,J,K,L,M,N,P,P,Q,R,S,T,U,V,W,X,Y,Z".Split(',');
        string VNum = "";
        int lastIndex = -1;
        for (int i = 1; i < VcodeNum + 1; i++)
        {
            int t = System.Security.Cryptography.RandomNumberGenerator.GetInt32(VcodeStr.Length);
            if (lastIndex != -1 && lastIndex == t)
            {
                return VerifyCode(VcodeNum);
            }
            lastIndex = t;
            VNum += VcodeStr[t];
        }
        return VNum;
    }
    /// <summary>
    /// Renders code onto a width×height PNG: a random light background, each character in a random
    /// font and colour, then six random noise lines. Font size is width / code.Length, e.g. 100 / 4
    /// = 25. Glyphs sit at fixed 16-pixel steps on baseline 28 whatever the width or font size.
    /// </summary>
    public static byte[] GenerateValidateCode(int width, int height, string code)
    {
        int GetFontSize(int imageWidth, int captchCodeCount)
        {
            return imageWidth / captchCodeCount;
        }

        var Colors = new SKColor[]
        {
            SKColors.Black, SKColors.Red, SKColors.DarkBlue, SKColors.Green, SKColors.Orange, SKColors.Brown, SKColors.DarkCyan, SKColors.Purple };
        var BgColors = new SKColor[]
        {
            SKColors.AntiqueWhite,SKColors.WhiteSmoke,SKColors.FloralWhite };
        // 定义字体列表
        string[] fonts = { "Cantarell", "NotoSans", "MiSans DemiBold", "Mononoki Regular", "Good Times Regular" };
        // On Windows a single font family replaces the list.
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
        {
            fonts = new string[] { "宋体" };
        }
        Random rand = new Random();

        using var image = new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);
        using var canvas = new SKCanvas(image);
        using var paint = new SKPaint();

        //1. 画背景
        canvas.DrawColor(BgColors[rand.Next(0, BgColors.Length)], SKBlendMode.Src);

        //2. 画字符串
        for (int i = 0; i < code.Length; i++)
        {
            //创建字体
            paint.IsAntialias = true;
            paint.TextSize = GetFontSize(width, code.Length);
            var typeface = SKTypeface.FromFamilyName(fonts[rand.Next(0, fonts.Length)],

         SKFontStyleWeight.SemiBold,
         SKFontStyleWidth.ExtraCondensed,
         SKFontStyleSlant.Upright);
            paint.Typeface = typeface;
            //颜色
            paint.Color = Colors[rand.Next(0, Colors.Length)];

            //绘制text
            canvas.DrawText(code[i].ToString(), (i + 1) * 16, 28, paint);

        }

        //3. 添加干扰线
        for (int i = 0; i < 6; i++)
        {
            paint.Color = Colors[rand.Next(Colors.Length)];
            paint.StrokeWidth = 1;
            // Line endpoints span x up to 15 or 16 pixels per character and y up to 60 and 30.
            canvas.DrawLine(rand.Next(0, code.Length * 15), rand.Next(0, 60), rand.Next(0, code.Length * 16), rand.Next(0, 30), paint);

        }
        return Welnonex.Convert.ToBytes(image.Encode(SKEncodedImageFormat.Png, 100).AsStream());
    }
    /// <summary>
    /// Draws txt upper-cased in light grey on a transparent canvas, rotates it by 15 degrees and
    /// returns PNG bytes. On an exception it logs the message and returns an empty array.
    /// </summary>
    public static byte[] GenerateWaterMark(string txt)
    {
        try
        {
            int fontsize = 15;
            int w = 120;
            int h = 60;
            // 先计算文字总宽度
            string allLetters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_-1234567890";
            // Canvas width is 120 plus an advance per character. The advance is 12 for ASCII
            // letters, digits, '_' and '-', and 19 (15 × 1.3 truncated) for any other character.
            // For example "ab中" gives 120 + 12 + 12 + 19 = 163.
            foreach (char c in txt)
            {
                w += (allLetters.IndexOf(c) < 0 ? (int)(fontsize * 1.3) : (fontsize - 3));
            }

            // 创建字体
            SKTypeface typeface = null;
            try
            {
                // The system family below is used only when this call throws.
                typeface = SKTypeface.FromFile(Welnonex.IO.PathTool.Map("fonts", "MiSans DemiBold.ttf"), 0);
            }
            catch
            {
                // 系统默认
                typeface = SKTypeface.FromFamilyName("Segoe UI", SKFontStyleWeight.Thin, SKFontStyleWidth.ExtraCondensed, SKFontStyleSlant.Upright);
            }

            // 创建图像
            using var image = new SKBitmap(w, h, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var canvas = new SKCanvas(image);

            // 透明背景
            canvas.DrawColor(SKColors.Transparent, SKBlendMode.Src);

            // 绘制文字
            int index = 60;
            using SKPaint paint = new SKPaint();
            SKColor forColor = new SKColor(255, 210, 210, 210);
            foreach (char c in txt.ToUpper())
            {
                paint.IsAntialias = true;
                paint.TextSize = fontsize;
                paint.Typeface = typeface;
                paint.Color = forColor;

                // Baseline y is (60 - 15) / 2 = 22. x starts at 60, half of the 120-pixel padding
                // added to the width, and advances by the same per-character widths used to size
                // the canvas.
                canvas.DrawText(c.ToString(), index, (h - fontsize) / 2, paint);
                index += (allLetters.IndexOf(c) < 0 ? (int)(fontsize * 1.3) : (fontsize - 3));
            }

            // Rotation enlarges the canvas to the rotated bounding box; see Rotate.
            using var rotated = Rotate(image, 15);
            using var data = rotated.Encode(SKEncodedImageFormat.Png, 100);
            return Welnonex.Convert.ToBytes(data.AsStream());
        }
        catch (Exception ex)
        {
            Welnonex.Log.Loger.Error(ex.Message);
        }
        return new byte[0];
    }
    /// <summary>
    /// Rotates by angle degrees about the centre into a new bitmap sized to the rotated bounding
    /// box, mapping each source pixel forward to a truncated destination coordinate. Because y
    /// grows downward, a positive angle turns the image clockwise, and the caller owns the returned
    /// bitmap. Example: 163×60 at 15° gives 163·0.966 + 60·0.259 ≈ 172 wide by 163·0.259 + 60·0.966
    /// ≈ 100 high.
    /// </summary>
    public static SKBitmap Rotate(SKBitmap bitmap, double angle)
    {
        double radian = Math.PI * angle / 180;

        // Absolute values keep the bounding-box size positive for an angle in any quadrant.
        float sine = (float)Math.Abs(Math.Sin(radian));
        float cosine = (float)Math.Abs(Math.Cos(radian));

        var dstWidth = (int)(bitmap.Width * cosine + bitmap.Height * sine);
        var dstHeight = (int)(bitmap.Width * sine + bitmap.Height * cosine);

        var rotated = new SKBitmap(dstWidth, dstHeight, false);
        var midw = dstWidth / 2;
        var midh = dstHeight / 2;
        //循环处理源图
        for (int x = 0; x < bitmap.Width; x++)
        {
            for (int y = 0; y < bitmap.Height; y++)
            {
                //计算旋转后的坐标
                int dstX = (int)((x - bitmap.Width / 2) * cosine - (y - bitmap.Height / 2) * sine + midw);
                int dstY = (int)((x - bitmap.Width / 2) * sine + (y - bitmap.Height / 2) * cosine + midh);

                //判断旋转后的图形是否有效
                if (dstX >= 0 && dstX < rotated.Width && dstY >= 0 && dstY < rotated.Height)
                {
                    //设置源图颜色到旋转后的位置
                    rotated.SetPixel(dstX, dstY, bitmap.GetPixel(x, y));
                }
            }
        }
        return rotated;
    }
}
/// <summary>
/// License record covering one or more domains, with a process-wide cache keyed by domain; every
/// domain listed in domains shares the same instance.
/// </summary>
public class wKey
{
    /// <summary>
    /// 授权码
    /// </summary>
    private static Dictionary<string, wKey> _cache = null;
    /// <summary>
    /// Built lazily under the shared XCore lock on first access: it decrypts and parses the local
    /// license file and registers it under each distinct domain it lists. A past of 0 means no
    /// expiry and becomes now + 1,000,000,000 seconds. If the file is missing, expired or
    /// unreadable, or has an empty wkey, the cache stays empty but non-null, so the file is not
    /// read again unless the setter replaces it.
    /// </summary>
    private static Dictionary<string, wKey> Cache
    {
        get
        {
            lock (Welnonex.XCore.Lock)
            {
                if (_cache == null)
                {
                    _cache = new Dictionary<string, wKey>();
                    string file = Welnonex.IO.PathTool.Map("xcore", "welnonex.wkey");
                    if (Welnonex.IO.FileEx.Exists(file))
                    {
                        try
                        {
                            string json = Welnonex.Encryptor.AesDecrypt(Welnonex.IO.FileEx.Read(file), "YOUR_WKEY_AES_KEY");
                            var val = Newtonsoft.Json.JsonConvert.DeserializeObject<wKey>(json);
                            if (val.past == 0)
                            {
                                val.past = Welnonex.XCore.NowUnix + 1000000000L;
                            }
                            if (val.past < Welnonex.XCore.NowUnix)
                            {
                                Welnonex.Log.Loger.Error("wkey授权文件已于" + Welnonex.DateTools.FormatUnix(val.past, "yyyy-MM-dd HH:mm:ss") + "到期");
                                return _cache;
                            }
                            if (string.IsNullOrEmpty(val.wkey))
                            {
                                // Thrown only to reach the catch, so the load failure is logged.
                                throw new Exception();
                            }
                            foreach (var domain in Welnonex.StringExtend.SplitBy(val.domains).Distinct())
                            {
                                // CacheTime equals past, so Get serves this entry until the
                                // license expires.
                                val.CacheTime = val.past;
                                _cache.TryAdd(domain, val);
                            }
                        }
                        catch
                        {
                            Welnonex.Log.Loger.Error("wkey授权文件加载失败，请检查授权信息是否正确");
                        }
                    }
                }
                return _cache;
            }
        }
        // Assigning null makes the next read reload the cache from the file.
        set
        {
            _cache = value;
        }
    }
    /// <summary>
    /// 授权码
    /// </summary>
    /// <value>授权码</value>
    public string wkey { get; set; }
    /// <summary>
    /// 用户域名
    /// </summary>
    /// <value>用户域名</value>
    public string domains { get; set; }
    /// <summary>
    /// 用户id
    /// </summary>
    /// <value>用户id</value>
    public int user { get; set; }
    /// <summary>
    /// 到期时间
    /// </summary>
    /// <value>到期时间</value>
    public long past { get; set; }
    /// <summary>
    /// 微信支付
    /// </summary>
    /// <value>微信支付</value>
    public string wepay { get; set; }
    /// <summary>
    /// OEM标识
    /// </summary>
    /// <value>OEM标识</value>
    public string oem { get; set; }
    /// <summary>
    /// 跳转地址
    /// </summary>
    /// <value>跳转地址</value>
    public string redirect { get; set; }
    /// <summary>
    /// 提示内容
    /// </summary>
    /// <value>提示内容</value>
    public string Content { get; set; }
    /// <summary>
    /// 访问域名
    /// </summary>
    /// <value>访问域名</value>
    public string Domain { get; set; }
    /// <summary>
    /// 超级用户SID
    /// </summary>
    /// <value>超级用户SID</value>
    public string SuperSid { get; set; }
    /// <summary>
    /// 缓存时间否则直接返回
    /// </summary>
    /// <value>缓存时间否则直接返回</value>
    public long CacheTime { get; set; }
    /// <summary>
    /// License service address. When it is set, Get queries it directly and OemAssets switches to
    /// remote assets; when it is empty, Get uses the OpenApi route instead.
    /// </summary>
    internal static string XCenter = Welnonex.Config.GetConfigs("WLN_XSAPP_SERVICE", "https://license.example/app/wkey");
    /// <summary>
    /// Returns the license for a domain: a cached entry while its CacheTime is in the future,
    /// otherwise the result of a fresh remote lookup. That result, or a placeholder on failure,
    /// replaces the cache entry for every domain it lists.
    /// </summary>
    public static wKey Get(string domain, Models.MyContext db = null)
    {
        if (Cache.ContainsKey(domain) && Cache[domain].CacheTime > Welnonex.XCore.NowUnix)
        {
            // CacheTime is set from past, so this branch is the usual one; the message below marks
            // an entry whose past has fallen behind its CacheTime.
            if (Cache[domain].past > Welnonex.XCore.NowUnix)
            {
                return Cache[domain];
            }
            Cache[domain].Content = "当前访问的域名未授权或已过期";
            return Cache[domain];
        }
        wKey key = null;
        try
        {
            if (string.IsNullOrEmpty(XCenter))
            {
                // OpenApi route: the encrypted payload is decrypted with AES and also written raw
                // to the local license file, so the Cache loader can read it on a later start.
                var res = Welnonex.OpenApi.Common.Get<string>("xsapp", "wkey", new KeyValuePair<string, string>("domain", domain));
                if (res.success && res.message == "success")
                {
                    key = Newtonsoft.Json.JsonConvert.DeserializeObject<wKey>(Welnonex.Encryptor.AesDecrypt(res.data, "YOUR_WKEY_AES_KEY"));
                    Welnonex.IO.FileEx.Write(Welnonex.IO.PathTool.Map("xcore", "welnonex.wkey"), res.data);
                }
            }
            else
            {
                // License-service route: the hex response is SM4-ECB decrypted with the domain
                // passed as key material.
                key = Newtonsoft.Json.JsonConvert.DeserializeObject<wKey>(Welnonex.Encryptor.SM4DecryptECBFromHex(Welnonex.XServer.Common.GetResponseString(XCenter + "?domain=" + System.Uri.EscapeDataString(domain)), domain, true));
            }
        }
        catch
        {
        }
        // Any failure, including exceptions swallowed above, yields a placeholder whose past stays
        // 0. Its CacheTime is then 0, so the next call for that domain queries the remote service
        // again.
        if (key == null || string.IsNullOrEmpty(key.wkey))
        {
            key = new wKey { Domain = domain, domains = domain, Content = "当前访问的域名未授权或已过期", wkey = "000000000" };
        }
        else
        {
            // 0 means no expiry, as in the Cache loader.
            if (key.past == 0)
            {
                key.past = Welnonex.XCore.NowUnix + 1000000000L;
            }
            if (string.IsNullOrEmpty(key.domains))
            {
                key.domains = domain;
            }
            // An expired key is still cached and returned, only with Content set; its CacheTime
            // already lies in the past, so the next call looks it up again.
            if (key.past < Welnonex.XCore.NowUnix)
            {
                key.Content = "wkey授权文件已于" + Welnonex.DateTools.FormatUnix(key.past, "yyyy-MM-dd HH:mm:ss") + "到期";
            }
        }
        // Every listed domain points at the same instance, so Domain ends up as the domain of the
        // latest lookup for any of them.
        foreach (var d in Welnonex.StringExtend.SplitBy(key.domains).Distinct())
        {
            key.Domain = domain;
            key.CacheTime = key.past;
            if (Cache.ContainsKey(d))
            {
                Cache[d] = key;
            }
            else
            {
                Cache.Add(d, key);
            }
        }
        return key;
    }
}
