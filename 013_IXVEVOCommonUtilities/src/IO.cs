/*
 * Wraps file and directory operations so that most of them report failure through a return value
 * or default instead of throwing, unless throwError is true. Most methods first check the path
 * against FileNamePathValidation's path pattern, so a rejected path counts as a failure. Write
 * retries failed writes, and DirectoryDelete removes a tree bottom-up over repeated passes.
 */
using System;
using System.IO;
using System.Threading;

namespace IXVEVO.Common.Utilities
{
	public class IO
	{
		public static void Append(string filePath, string content)
        {
		    Append(filePath, content, false);
		}

        public static void Append(string filePath, string content, bool throwError)
	    {
	        try
	        {
	            // Validation sits inside the try, so a rejected path is silently ignored unless
	            // throwError is set.
	            FileNamePathValidation.ValidateFilePathAndThrow(filePath);
	            File.AppendAllText(filePath, content);
	        }
	        catch (Exception)
	        {
                if (throwError)
                {
                    throw;
                }
	        }
	    }

        public static void AppendLine(string filePath, string content)
        {
            AppendLine(filePath, content, false);
        }

        public static void AppendLine(string filePath, string content, bool throwError)
        {
	        try
	        {
	            FileNamePathValidation.ValidateFilePathAndThrow(filePath);
	            // Environment.NewLine is appended after the content, so each call adds one line.
	            File.AppendAllText(filePath, content + Environment.NewLine);
	        }
	        catch (Exception)
	        {
	            if (throwError)
	            {
	                throw;
	            }
	        }
	    }

		public static string Read(string filePath, string defaultValue)
		{
		    try
		    {
		        // A missing file, a rejected path and any other error all fall through to
		        // defaultValue.
		        FileNamePathValidation.ValidateFilePathAndThrow(filePath);
                
		        if (File.Exists(filePath))
		        {
                    return File.ReadAllText(filePath);
                }
		    }
		    catch
		    {
            }

            return defaultValue;
		}

		public static bool Write(string filePath, string content)
		{
		    // The path is validated once here, so the retried writes below pass pathVerified to
		    // skip that check.
		    if (!FileNamePathValidation.ValidateFilePath(filePath))
		    {
		        return false;
		    }


            // retry stays 5 only if the first write succeeded, which returns true. After any
            // failure the result is whether the file reads back as content. For example, a success
            // on the third attempt leaves retry at 3 and triggers the read-back.
            int retry = 5;
            // This makes the first attempt plus up to five retries 100 ms apart, and stops at the
            // first success or when retry reaches 0.
            while (!Write(filePath, content, false, true) && retry > 0)
            {
                Thread.Sleep(100);
                retry--;
            }

			// if for 5 tries the write failed, need to check for values
			return retry == 5 || (content != null && Read(filePath, null) == content);
		}

        public static bool Write(string filePath, string content, bool throwError, bool pathVerified = false)
	    {
	        try
	        {
                // A caller that has already validated the path can skip the regex check.
                if (!pathVerified)
                {
                    FileNamePathValidation.ValidateFilePathAndThrow(filePath);
                }
                File.WriteAllText(filePath, content);
	        }
	        catch (Exception)
	        {
	            if (throwError)
	            {
	                throw;
	            }

	            return false;
	        }

	        return true;
	    }

        public static bool DirectoryDelete(string path)
        {
            return DirectoryDelete(path, false);
        }

        public static bool DirectoryDelete(string path, bool throwError)
        {
            try
            {
                FileNamePathValidation.ValidateFilePathAndThrow(path);

                // Makes up to ten passes while the directory exists. Each pass recurses into
                // subdirectories, deletes the files, then deletes the directory itself.
                for (int retry = 1, retryMax = 10; Directory.Exists(path) && retry <= retryMax; retry++)
                {
                    // iteration
                    foreach (var nextPath in Directory.GetDirectories(path))
                    {
                        try
                        {
                            DirectoryDelete(nextPath, throwError);
                        }
                        catch
                        {
                            // Errors are swallowed on earlier passes so a locked entry can be
                            // tried again. Only the last pass rethrows, and the outer catch turns
                            // that into false unless throwError is set.
                            if (retry >= retryMax)
                            {
                                throw;
                            }
                            // suppress
                        }
                    }

                    foreach (var file in Directory.GetFiles(path))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                            if (retry >= retryMax)
                            {
                                throw;
                            }
                            // suppress
                        }
                    }

                    // logic
                    try
                    {
                        Directory.Delete(path);

                    }
                    catch
                    {
                        if (retry >= retryMax)
                        {
                            throw;
                        }
                        // suppress
                    }

                    if (Directory.Exists(path))
                    {
                        // Waits 2 seconds before the next pass, so a directory that never goes
                        // away blocks this level for about 20 seconds.
                        Thread.Sleep(2000);
                    }
                }

                // Success is judged by existence, so a path that never existed also returns true.
                return !Directory.Exists(path);
            }
            catch (Exception)
            {
                if (throwError)
                {
                    throw;
                }
            }
            return false;
        }

        public static bool DirectoryMove(string source, string destination)
        {
            return DirectoryMove(source, destination, false);
        }

        public static bool DirectoryMove(string source, string destination, bool throwError)
        {
            try
            {
                FileNamePathValidation.ValidateFilePathAndThrow(source);
                FileNamePathValidation.ValidateFilePathAndThrow(destination);

                // Only an existing source that differs from the destination is moved; anything
                // else returns false.
                if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(destination) && Directory.Exists(source) && source != destination)
                {
                    Directory.Move(source, destination);
                    // After the move the source no longer exists, so this call finds nothing to
                    // delete and returns true.
                    return DirectoryDelete(source);
                }
            }
            catch (Exception)
            {
                if (throwError)
                {
                    throw;
                }
            }

            return false;
        }

        public static string[] GetDirectories(string path)
        {
            return GetDirectories(path, false);
        }

        public static string[] GetDirectories(string path, bool throwError)
        {
            try
            {
                FileNamePathValidation.ValidateFilePathAndThrow(path);
                if (Directory.Exists(path))
                {
                    return Directory.GetDirectories(path);
                }
            }
            catch (Exception)
            {
                if (throwError)
                {
                    throw;
                }
            }

            // A missing directory and a swallowed error both give an empty array, never null.
            return new string[0];
        }

        public static string[] GetFiles(string path)
        {
            return GetFiles(path, false);
        }

        public static string[] GetFiles(string path, bool throwError)
        {
            try
            {
                FileNamePathValidation.ValidateFilePathAndThrow(path);
                if (Directory.Exists(path))
                {
                    return Directory.GetFiles(path);
                }
            }
            catch (Exception)
            {
                if (throwError)
                {
                    throw;
                }
            }

            return new string[0];
        }
        /// <summary>
        /// Unlike the other methods, the path is not checked against the pattern. A failure returns
        /// false with the exception message in error, which stays empty on success.
        /// </summary>
        public static bool EnsurePathExists(string path, out string error)
		{

			error = string.Empty;

			try
			{
				if (!Directory.Exists(path))
				{

					Directory.CreateDirectory(path);
				}
				// CreateDirectory also creates missing parents, and the result is rechecked rather
				// than assumed.
				return Directory.Exists(path);
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}

		}
	}
}
