using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace DrameTec.ImageZoom.Tests {
    /// <summary>
    /// A copy of the example site with the test pages beside it, served by the project's start
    /// command (fastcgi-mono-server4 behind nginx) on the ports IMAGEZOOM_TEST_PORT and
    /// IMAGEZOOM_TEST_FASTCGI_PORT (default 8093 and 9093).
    /// </summary>
    public sealed class Site : IDisposable {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "imagezoom-test-" + Guid.NewGuid().ToString("N"));
        public readonly string BaseUrl;
        public readonly HttpClient Http = new HttpClient {Timeout = TimeSpan.FromSeconds(120)};
        private readonly Process _server;

        public Site() {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            Copy(Path.Combine(root, "example"), Folder);
            Copy(Path.Combine(root, "tests", "DrameTec.ImageZoom.Tests", "Pages"), Folder);
            Directory.CreateDirectory(Path.Combine(Folder, "bin"));
            foreach (string dll in new[] {"DrameTec.ImageZoom.dll", "Obout.Interface.dll"})
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(Folder, "bin", dll), true);

            string port = Environment.GetEnvironmentVariable("IMAGEZOOM_TEST_PORT") ?? "8093";
            BaseUrl = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("/bin/sh", Path.Combine(root, "start")) {UseShellExecute = false};
            start.EnvironmentVariables["IMAGEZOOM_SITE"] = Folder;
            start.EnvironmentVariables["IMAGEZOOM_PORT"] = port;
            start.EnvironmentVariables["IMAGEZOOM_FASTCGI_PORT"] = Environment.GetEnvironmentVariable("IMAGEZOOM_TEST_FASTCGI_PORT") ?? "9093";
            start.EnvironmentVariables["IMAGEZOOM_BUILD"] = "0";
            _server = Process.Start(start);

            for (DateTime end = DateTime.Now.AddMinutes(3); ; Thread.Sleep(1000)) {
                try {
                    if (Http.GetAsync(BaseUrl + "Default.aspx").Result.IsSuccessStatusCode) break;
                } catch (AggregateException) {
                }
                if (DateTime.Now > end || _server.HasExited) throw new Exception("the site did not start");
            }
        }

        private static void Copy(string from, string to) {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                if (target.Contains("/bin/")) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        /// <summary>
        /// The names of the site's images, in directory order, as the folder galleries list them.
        /// </summary>
        public string[] ImageNames() {
            return new DirectoryInfo(Path.Combine(Folder, "images")).GetFiles("*.png").Select(f => f.Name).ToArray();
        }

        public string Get(string path) {
            return Http.GetStringAsync(BaseUrl + path).Result;
        }

        /// <summary>
        /// Posts the form of a page back as a browser does, with the page's hidden fields and the given ones.
        /// </summary>
        public string Post(string path, string page, params string[] nameValues) {
            return Send(new HttpRequestMessage(HttpMethod.Post, BaseUrl + path), page, nameValues);
        }

        /// <summary>
        /// Sends a request (its headers set by the caller) with the form of a page, as Post does.
        /// </summary>
        public string Send(HttpRequestMessage request, string page, params string[] nameValues) {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            for (int i = 0; i < nameValues.Length; i += 2)
                form[nameValues[i]] = nameValues[i + 1];
            request.Content = new FormUrlEncodedContent(form);
            HttpResponseMessage reply = Http.SendAsync(request).Result;
            string body = reply.Content.ReadAsStringAsync().Result;
            Assert.True(reply.IsSuccessStatusCode, body);
            return body;
        }

        /// <summary>
        /// Posts back the pager part (First, Next, a page number, a selector ...) of a gallery, named as the page renders it.
        /// </summary>
        public string Click(string path, string page, string gallery, string part, string value = null) {
            string name = Regex.Match(page, Regex.Escape(gallery) + "\\$ctl\\d+\\$" + part + "\\b").Value;
            Assert.NotEqual("", name);
            return value == null ? Post(path, page, "__EVENTTARGET", name) : Post(path, page, "__EVENTTARGET", name, name, value);
        }

        /// <summary>
        /// The thumbnails of a gallery: id, src, width and height of each.
        /// </summary>
        public static List<string[]> Thumbnails(string html, string gallery) {
            return Images(Regex.Match(html, "<div id=\"" + gallery + "__izGC\".*?</ul>", RegexOptions.Singleline).Value);
        }

        public static List<string[]> Images(string html) {
            return Regex.Matches(html, "<img id=\"(\\w+)\" src=\"([^\"]*)\" width=\"(\\d+)\" height=\"(\\d+)\"")
                        .Cast<Match>().Select(m => new[] {m.Groups[1].Value, HttpUtility.HtmlDecode(m.Groups[2].Value), m.Groups[3].Value, m.Groups[4].Value})
                        .ToList();
        }

        public static string RangeLabel(string html, string gallery) {
            return Regex.Match(html, "id=\"" + gallery + "_ctl\\d+_PageData\">\\s*<span>([^<]*)</span>").Groups[1].Value;
        }

        /// <summary>
        /// The ids in the gallery's client list "&lt;ClientID&gt;_ImageZoomEntries".
        /// </summary>
        public static string[] EntryList(string html, string gallery) {
            Match list = Regex.Match(html, "var " + gallery + "_ImageZoomEntries=\\[([^\\]]*)\\]");
            Assert.True(list.Success);
            return Regex.Matches(list.Groups[1].Value, "'(\\w+)'").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// What the page's own script wrote into its "result" element, run in headless Chromium.
        /// </summary>
        public string BrowserResult(string path) {
            string profile = Path.Combine(Folder, "chromium-" + Guid.NewGuid().ToString("N"));
            ProcessStartInfo start = new ProcessStartInfo("chromium",
                "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
                "--disable-component-update --disable-sync --window-size=1200,900 --virtual-time-budget=30000 " +
                "--user-data-dir=" + profile + " --dump-dom " + BaseUrl + path) {UseShellExecute = false, RedirectStandardOutput = true};
            using (Process chromium = Process.Start(start)) {
                string dom = chromium.StandardOutput.ReadToEnd();
                chromium.WaitForExit();
                return HttpUtility.HtmlDecode(Regex.Match(dom, "<pre id=\"result\">(.*?)</pre>", RegexOptions.Singleline).Groups[1].Value);
            }
        }

        public void Dispose() {
            Process.Start("kill", "-TERM " + _server.Id).WaitForExit();
            _server.WaitForExit(10000);
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> {
    }
}
