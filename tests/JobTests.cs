/*
 * End-to-end tests for the BrareRex library and the SoldeTro executable, each run against its own
 * stub server that has a chosen service version and template files. The tests either call the
 * library directly or write SoldeTro.config beside the test assembly, run SoldeTro.exe under mono,
 * and check its console output, its log and the server's upload folder. Parallel runs are turned
 * off because those tests share one config and log file, and the cookie inspector is a single
 * shared instance.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using BrareRex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class JobTests
    {
        /// <summary>
        /// SoldeTro.exe, its config and its log live here, and UploadServer.Start looks for
        /// executables in the same folder.
        /// </summary>
        private static readonly string ToolFolder = AppDomain.CurrentDomain.BaseDirectory;

        private static ConnectionConfiguration Settings(UploadServer server, string password)
        {
            return new ConnectionConfiguration { Url = server.Url, Username = UploadServer.Username, Password = password };
        }

        private static string RunSoldeTro(UploadServer server, string password)
        {
            Settings(server, password).Serialize(new FileInfo(Path.Combine(ToolFolder, "SoldeTro.config")));
            // The previous log is removed so that a later check of it sees only this run.
            File.Delete(Path.Combine(ToolFolder, "SoldeTro.log"));
            var process = UploadServer.Start("SoldeTro.exe", "");
            // Standard error is drained asynchronously while standard output is read to the end;
            // reading them one after the other could block if the process filled the error pipe
            // first.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // Error text comes after output, so the EndsWith "Done!" check also requires that
            // nothing was written to standard error.
            return output + error.Result;
        }

        private static string NewFile(string contents)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, contents);
            return path;
        }

        [Fact]
        public void SettingsReadBackAlsoAfterShorterSettingsAreSavedOverALongerFile()
        {
            var file = new FileInfo(Path.GetTempFileName());
            new ConnectionConfiguration { Url = "https://upload.example.test/a/much/longer/path/", Username = "a.much.longer.username", Password = "a much longer password" }.Serialize(file);
            // The shorter settings are written over the longer file; reading them back must give
            // only the short values, with no leftover tail from the longer content.
            new ConnectionConfiguration { Url = "http://host/", Username = "user", Password = "pass" }.Serialize(file);

            var settings = ConnectionConfiguration.Deserialize(file);

            Assert.Equal("http://host/", settings.Url);
            Assert.Equal("user", settings.Username);
            Assert.Equal("pass", settings.Password);
        }

        [Fact]
        public void MissingSettingsFileThrowsNamingIt()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");

            var exception = Assert.Throws<ApplicationException>(() => ConnectionConfiguration.Deserialize(new FileInfo(path)));

            Assert.Contains(path, exception.Message);
        }

        [Fact]
        public void SoldeTroUploadsEveryListedFileAndReportsMissingOnes()
        {
            var data = NewFile("id;name\n1;alpha\n");
            var missing = data + ".missing";
            // The missing path is listed first and the real file second, so SoldeTro must report
            // the first one and still upload the second.
            using (var server = new UploadServer(1, missing, data))
            {
                var output = RunSoldeTro(server, UploadServer.Password);

                var stored = Directory.GetFiles(server.UploadFolder).Single();
                Assert.Equal(File.ReadAllBytes(data), File.ReadAllBytes(stored));
                Assert.Contains("Error! File '" + missing + "' not found.", output);
                // The stub stores each upload as identifier_filename, so the first 36 characters
                // (32 hex digits and 4 hyphens) are the returned Guid.
                Assert.Contains("Added new import file with identifier '" + Path.GetFileName(stored).Substring(0, 36) + "'", output);
                Assert.EndsWith("Done!", output.Trim());
                Assert.Contains("Done!", File.ReadAllText(Path.Combine(ToolFolder, "SoldeTro.log")));
            }
        }

        [Fact]
        public void SoldeTroStopsOnAWrongPassword()
        {
            using (var server = new UploadServer(1, NewFile("a")))
            {
                Assert.Contains("Login failed!", RunSoldeTro(server, "wrong"));
                Assert.Empty(Directory.GetFiles(server.UploadFolder));
            }
        }

        [Fact]
        public void SoldeTroStopsOnAnotherServiceVersion()
        {
            using (var server = new UploadServer(2, NewFile("a")))
            {
                // The server reports version 2; the expected text is taken from a new
                // OutdatedVersionException, so the test follows that message.
                Assert.Contains(new OutdatedVersionException().Message, RunSoldeTro(server, UploadServer.Password));
                Assert.Empty(Directory.GetFiles(server.UploadFolder));
            }
        }

        [Fact]
        public void LibraryLogsInListsAndUploadsWithoutCheckVersion()
        {
            var data = NewFile("a");
            var bytes = new byte[] { 1, 2, 3, 0, 255 };
            using (var server = new UploadServer(1, data))
            using (var config = Settings(server, UploadServer.Password))
            {
                // Replaces the trailing slash with a query string; the stub matches only on path
                // endings and SOAPAction, so it ignores the query.
                config.Url = server.Url.TrimEnd('/') + "?dns=test";
                Assert.Equal(ValvovoStatus.Success, config.LoginUserPassword());

                var item = config.GetUploadToolConfiguration().Single();
                Assert.Equal(data, item.LocalFilePath);

                var identifier = config.AddTabularDataImportFile(item.TemplateIdentifier, "bytes.csv", bytes);
                // The bytes include 0 and 255, so any text conversion along the way would change
                // the stored file.
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(server.UploadFolder, identifier + "_bytes.csv")));
            }
        }

        [Fact]
        public void ClientFromConfigFileSendsTheLoginCookie()
        {
            using (var server = new UploadServer(1))
            {
                Assert.Equal(ValvovoStatus.Success, Settings(server, UploadServer.Password).LoginUserPassword());
                // Without the session cookie from this login, the stub faults GetServiceVersion
                // with "Not logged in".
                CookieManagerMessageInspector.Instance.BaseUrl = server.Url;

                var client = new TabularDataServiceSoapClient("TabularDataServiceSoap", server.Url + "Integration/TabularData/TabularDataService.asmx");

                Assert.Equal(1, client.GetServiceVersion(1));
            }
        }

        [Fact]
        public void PublicServiceGivesAChallengeAndChecksThePassword()
        {
            using (var server = new UploadServer(1))
            {
                var client = new PublicServiceSoapClient(new BasicHttpBinding(), new EndpointAddress(server.Url + "PublicService.asmx"));

                Assert.False(string.IsNullOrEmpty(client.GetSessionChallenge()));
                Assert.Equal(1, client.LoginUserPassword(UploadServer.Username, UploadServer.Password, null));
                Assert.Equal(0, client.LoginUserPassword(UploadServer.Username, "wrong", null, "examn", null));
            }
        }
    }
}
