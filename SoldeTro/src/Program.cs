/*
 * Runs a console upload tool: it reads connection settings from a config file next to the
 * executable, logs in, checks the tool version, fetches a list of upload items, and uploads each
 * local file that exists against its template identifier. Progress goes both to the console and to
 * an NLog logger. The steps run in a fixed order, and a failed login stops the run before any
 * remote configuration is fetched. Each file gets up to three upload attempts, and the third
 * failure is rethrown out of Main.
 */
using System;
using System.IO;
using System.Reflection;
using BrareRex;
using NLog;

namespace SoldeTro
{
    class Program
    {
        static void Main(string[] args)
        {
            var logger = LogManager.GetCurrentClassLogger();

            try
            {
                // The config path is built from the assembly's own folder rather than the working
                // directory, so SoldeTro.config is found wherever the tool is launched from.
                var assemblyFile = new FileInfo(Assembly.GetExecutingAssembly().Location);

                var config = ConnectionConfiguration.Deserialize(new FileInfo(Path.Combine(assemblyFile.DirectoryName, "SoldeTro.config")));

                Console.WriteLine("-------------------------------------------------------------------------------");
                Console.WriteLine("VALVOVO UploadTool");
                Console.WriteLine("-------------------------------------------------------------------------------");
                Console.WriteLine("URL:      " + config.Url);
                Console.WriteLine("Username: " + config.Username);
                Console.WriteLine("Password: Password is stored in encrypted form");
                Console.WriteLine("-------------------------------------------------------------------------------");

                if (config.Url.StartsWith("http://"))
                {
                    Console.WriteLine("Warning! Data is transferred over the non-encrypted HTTP protocol. We recommend using HTTPS to transfer sensitive data!");
                }

                Console.WriteLine("-------------------------------------------------------------------------------");

                Console.Write("Logging in...");
                logger.Info("Logging in to '{0}' with user '{1}'... ", config.Url, config.Username);
                var loginResult = config.LoginUserPassword();

                // Any status other than Success returns from inside the try, so the closing
                // "Done!" lines after it are skipped.
                if (loginResult == ValvovoStatus.Success)
                {
                    logger.Info("Login successful!");
                    Console.WriteLine("OK");
                }
                else
                {
                    logger.Error("Login failed!");
                    Console.WriteLine("Login failed!");
                    return;
                }

                Console.Write("Checking tool version... ");
                logger.Info("Checking tool version...");
                // The call's result is not inspected; the run goes on unless the call throws.
                config.CheckVersion();
                logger.Info("Tool version OK!");
                Console.WriteLine("OK");

                Console.Write("Retrieving configuration... ");
                logger.Info("Retrieving configuration... ");
                var configuration = config.GetUploadToolConfiguration();
                logger.Info("Configuration retrieved!");
                Console.WriteLine("OK");

                for (var i = 0; i < configuration.Length; i++)
                {
                    var item = configuration[i];
                    
                    // The separator goes between items only, never before the first one.
                    if (i > 0)
                    {
                        Console.WriteLine("-------------------------------------------------------------------------------");
                    }

                    var file = new FileInfo(item.LocalFilePath);

                    // A missing file is logged and skipped, and the loop moves on to the next item
                    // without an upload attempt.
                    if (file.Exists)
                    {
                        var attempt = 1;

                        Console.Write("Uploading file '" + file.FullName + "'...");
                        logger.Info("Uploading file '{0}'...", file.FullName);

                        // attempt starts at 1 and goes up by one on each failure. For example,
                        // failures on attempts 1 and 2 print "starting attempt 2" and then "3". A
                        // third failure sets attempt to 4, which is above 3, so the exception is
                        // rethrown.
                        while (attempt <= 3)
                        {
                            try
                            {
                                var identifier = config.AddTabularDataImportFile(item.TemplateIdentifier, file);

                                logger.Info("Upload of file '{0}' completed with identifier {1}", file.FullName, identifier);

                                Console.WriteLine("OK");
                                Console.WriteLine("Added new import file with identifier '" + identifier + "'");

                                // The first successful upload leaves the retry loop at once.
                                break;
                            }
                            catch (TimeoutException)
                            {
                                attempt++;

                                if (attempt > 3)
                                {
                                    throw;
                                }

                                Console.WriteLine("Upload failed due to timeout, starting attempt " + attempt + "...");
                                logger.Info("Upload failed due to timeout, starting attempt {0}...", attempt);
                            }
                            catch (Exception)
                            {
                                // Any other exception gets the same three-attempt budget as a
                                // timeout; only the wording of the console and log messages
                                // differs.
                                attempt++;

                                if (attempt > 3)
                                {
                                    throw;
                                }

                                Console.WriteLine("Upload failed due to unknown exception, starting attempt " + attempt + "...");
                                logger.Info("Upload failed due to unknown exception, starting attempt {0}...", attempt);
                            }
                        }
                    }
                    else
                    {
                        logger.Error("File '{0}' not found!", file.FullName);
                        Console.WriteLine("Error! File '" + file.FullName + "' not found.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace. The rethrow then ends the
                // process with the exception, so the final "Done!" is reached only when every item
                // has been processed.
                logger.Error("Unexcepted exception: '{0}'", ex.Message);
                throw;
            }

            logger.Info("Done!");
            Console.WriteLine("-------------------------------------------------------------------------------");
            Console.WriteLine("Done!");
        }
    }
}
