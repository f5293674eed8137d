/*
 * Starts the example site through example/serve.sh and checks the page a GET returns. It then
 * posts the form back as a browser would, with two uploads, and checks the saved result, the file
 * written to disk and the refusal of an .aspx upload. The server process is killed in finally
 * whatever the outcome.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace BraraVik.Tests
{
    // Runs example/serve.sh (nginx and fastcgi-mono-server4) on free loopback ports and fills in the page as a browser does.
    public class ExampleSiteTests
    {
        [Fact]
        public async Task Site_binds_saves_uploads_and_tells_its_root()
        {
            // The repository root is taken as four directories above the test output directory.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            // Binding port 0 lets the system pick free loopback ports; the listeners are stopped
            // so that serve.sh can bind those same ports.
            var listeners = new[] { new TcpListener(IPAddress.Loopback, 0), new TcpListener(IPAddress.Loopback, 0) };
            foreach (var l in listeners) l.Start();
            int port = ((IPEndPoint)listeners[0].LocalEndpoint).Port, fastcgiPort = ((IPEndPoint)listeners[1].LocalEndpoint).Port;
            foreach (var l in listeners) l.Stop();
            string url = "http://127.0.0.1:" + port + "/Default.aspx";
            var serve = Process.Start(new ProcessStartInfo("bash", "\"" + root + "/example/serve.sh\" " + port + " " + fastcgiPort) { UseShellExecute = false });
            try
            {
                var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
                string page = null;
                // Polls every half second while the site starts, failing once three minutes pass
                // or once the script has exited.
                for (var until = DateTime.Now.AddMinutes(3); page == null; await Task.Delay(500))
                {
                    try { page = await client.GetStringAsync(url); }
                    catch (HttpRequestException) { Assert.True(DateTime.Now < until && !serve.HasExited, "the site did not start"); }
                }
                Assert.Contains("value=\"Ann\" name=\"ctl00$ContentPlaceHolder1$txtName\"", page);
                Assert.Contains("<option selected=\"selected\" value=\"S\">Sales</option>", page);
                Assert.Contains("value=\"1996-05-17\"", page);

                const string p = "ctl00$ContentPlaceHolder1$";
                byte[] doc = Encoding.UTF8.GetBytes("doc body"), photo = { 1, 2, 3, 4, 5 };
                Func<string, Task<string>> save = async docName =>
                {
                    var form = new MultipartFormDataContent();
                    // The __VIEWSTATE and __EVENTVALIDATION hidden fields are copied from the
                    // loaded page so the postback matches the page that was served.
                    foreach (Match m in Regex.Matches(page, "id=\"(__VIEWSTATE|__EVENTVALIDATION)\" value=\"([^\"]*)\""))
                        form.Add(new StringContent(m.Groups[2].Value), m.Groups[1].Value);
                    form.Add(new StringContent("Bob"), p + "txtName");
                    form.Add(new StringContent("42"), p + "txtAge");
                    form.Add(new StringContent("IT"), p + "ddlDept");
                    form.Add(new StringContent("on"), p + "chkActive");
                    form.Add(new StringContent("2000-01-02"), p + "txtBirthday");
                    form.Add(new ByteArrayContent(photo), p + "txtPhoto", "photo.bin");
                    form.Add(new ByteArrayContent(doc), p + "txtDoc", docName);
                    // Posting the button's name and value makes the page run the Save click.
                    form.Add(new StringContent("Save"), p + "btnSave");
                    return await (await client.PostAsync(url, form)).Content.ReadAsStringAsync();
                };
                string saved = await save("doc.txt");

                // The checkbox sent as "on" is expected to read back as Active=1, and the five
                // photo bytes as "Photo=5 bytes".
                Assert.Contains("Saved: Name=Bob; Age=42; Dept=IT; Active=1; Birthday=2000-01-02; Photo=5 bytes; PhotoSavePath=photo.bin; Doc=upload/", saved);
                Assert.Contains("Root: http://127.0.0.1:" + port + "/", saved);
                // The saved document sits under example/upload in an eight-digit directory, the
                // shape GetDateTimeDir produces, and its bytes must match what was sent.
                string file = Path.Combine(root, "example", Regex.Match(saved, @"Doc=(upload/\d{8}/doc\.txt)").Groups[1].Value);
                Assert.Equal(doc, File.ReadAllBytes(file));
                File.Delete(file);

                // a page the site would run is not saved under the site
                Assert.Contains("Document 类型错误", await save("page.aspx"));
                Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(file), "page.aspx")));
            }
            finally
            {
                // kill stops the serve.sh process, then the test waits up to thirty seconds for it
                // to exit.
                Process.Start("kill", serve.Id.ToString()).WaitForExit();
                serve.WaitForExit(30000);
            }
        }
    }
}
