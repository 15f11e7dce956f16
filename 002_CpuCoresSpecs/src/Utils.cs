using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace CpuCores.Specs
{
	/// <summary>
	///     Helpers for the main window: the command line check and the multipart upload.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		///     Reads the process's own command line.
		/// </summary>
		/// <returns>
		///     True when the window should be built: the program takes no arguments, so any
		///     argument ends it.
		/// </returns>
		public static bool ParseCommandLine()
		{
			// The first entry is the program itself.
			return Environment.GetCommandLineArgs().Length <= 1;
		}

		/// <summary>
		///     Posts form fields and files as multipart/form-data.
		/// </summary>
		public static class FormUpload
		{
			private static readonly Encoding encoding = Encoding.UTF8;

			/// <summary>
			///     Posts the parameters to the url and returns the server's response.
			/// </summary>
			/// <param name="url">          The address posted to.</param>
			/// <param name="userAgent">    The user agent sent.</param>
			/// <param name="postParameters">   Form fields by name; a FileParameter value is sent as a file part, any
			///                                 other value as its text.</param>
			/// <param name="cookies">      The cookies sent.</param>
			/// <returns>
			///     The response; the caller disposes of its stream.
			/// </returns>
			public static HttpWebResponse MultipartFormDataPost(string url, string userAgent,
				Dictionary<string, object> postParameters, CookieContainer cookies)
			{
				string boundary = "----------" + Guid.NewGuid().ToString("N");
				byte[] formData = GetMultipartFormData(postParameters, boundary);

				var request = (HttpWebRequest) WebRequest.Create(url);
				request.Method = "POST";
				request.ContentType = "multipart/form-data; boundary=" + boundary;
				request.UserAgent = userAgent;
				request.CookieContainer = cookies;
				request.ContentLength = formData.Length;

				using (Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(formData, 0, formData.Length);
				}

				return (HttpWebResponse) request.GetResponse();
			}

			private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
			{
				using (var formDataStream = new MemoryStream())
				{
					foreach (var param in postParameters)
					{
						if (param.Value is FileParameter file)
						{
							string header = string.Format(
								"--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
								boundary, param.Key, file.FileName, file.ContentType);
							Write(formDataStream, header);
							formDataStream.Write(file.File, 0, file.File.Length);
						}
						else
						{
							string field = string.Format(
								"--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
								boundary, param.Key, param.Value);
							Write(formDataStream, field);
						}

						Write(formDataStream, "\r\n");
					}

					Write(formDataStream, "--" + boundary + "--\r\n");
					return formDataStream.ToArray();
				}
			}

			private static void Write(Stream stream, string text)
			{
				byte[] bytes = encoding.GetBytes(text);
				stream.Write(bytes, 0, bytes.Length);
			}

			/// <summary>
			///     A file sent as one part of the form.
			/// </summary>
			public class FileParameter
			{
				public FileParameter(byte[] file, string fileName, string contentType)
				{
					File = file;
					FileName = fileName;
					ContentType = contentType;
				}

				public byte[] File { get; }

				public string FileName { get; }

				public string ContentType { get; }
			}
		}
	}
}
