/*
 * Tests the multipart form uploader against a one-request HttpListener on loopback and checks that
 * JSON answers deserialize into the image and album types. The server task captures the request's
 * content type, user agent, session cookie and body, then replies with fixed JSON; the test awaits
 * it before asserting, so the captured values are set by then.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xunit;

namespace CpuCores.Specs.Tests
{
	public class FormUploadTests
	{
		[Fact]
		public async Task MultipartFormDataPost_SendsFieldsAndFile_AndReturnsTheImageAnswer()
		{
			// Binding to port 0 lets the system pick a free port; the probe is stopped so
			// HttpListener can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop();

			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add($"http://127.0.0.1:{port}/");
				listener.Start();

				string contentType = null, userAgent = null, body = null;
				Cookie session = null;
				var server = Task.Run(() =>
				{
					HttpListenerContext context = listener.GetContext();
					contentType = context.Request.ContentType;
					userAgent = context.Request.UserAgent;
					session = context.Request.Cookies["session"];
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						body = reader.ReadToEnd();
					}

					// The reply has the image answer's shape; only data.hash is asserted.
					byte[] answer = Encoding.UTF8.GetBytes(@"{""data"":{""hash"":""aB3dE""},""success"":true,""status"":200}");
					context.Response.ContentType = "application/json";
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				});

				var cookies = new CookieContainer();
				// The cookie's domain matches the request host, so the container sends it with the
				// upload.
				cookies.Add(new Cookie("session", "token", "/", "127.0.0.1"));
				var formData = new Dictionary<string, object>
				{
					{ "album", "XyZ12" },
					{ "image", new Utils.FormUpload.FileParameter(Encoding.ASCII.GetBytes("PNGDATA"), "uploadImg.png", "image/png") },
				};

				ImgurImageData image;
				using (Stream stream = Utils.FormUpload.MultipartFormDataPost(
					$"http://127.0.0.1:{port}/upload", "TestAgent/1.0", formData, cookies).GetResponseStream())
				using (var reader = new StreamReader(stream, Encoding.UTF8))
				{
					image = JsonConvert.DeserializeObject<ImgurImageData>(reader.ReadToEnd());
				}

				// Awaiting also rethrows any exception raised inside the server task.
				await server;
				Assert.Equal("aB3dE", image.Data.Hash);
				Assert.Equal("TestAgent/1.0", userAgent);
				Assert.Equal("token", session?.Value);

				Assert.StartsWith("multipart/form-data; boundary=", contentType);
				string boundary = contentType.Substring("multipart/form-data; boundary=".Length);
				// Each part begins with the CRLF that ends its delimiter line and ends with the
				// CRLF before the next delimiter.
				string[] parts = body.Split(new[] { "--" + boundary }, System.StringSplitOptions.None);
				// Empty preamble, the two parts, then the closing "--".
				Assert.Equal(4, parts.Length);
				Assert.Equal("\r\nContent-Disposition: form-data; name=\"album\"\r\n\r\nXyZ12\r\n", parts[1]);
				Assert.Equal("\r\nContent-Disposition: form-data; name=\"image\"; filename=\"uploadImg.png\"\r\n" +
					"Content-Type: image/png\r\n\r\nPNGDATA\r\n", parts[2]);
				Assert.Equal("--\r\n", parts[3]);
			}
		}

		[Fact]
		public void AlbumAnswer_ReadsSuccessAndNewAlbumId()
		{
			// The shape MakeImgurAlbum reads from imgur's answer.
			var album = JsonConvert.DeserializeObject<ImgurAlbumData>(
				@"{""data"":{""new_album_id"":""Q9wE"",""deletehash"":""zz""},""success"":true,""status"":200}");

			Assert.True(album.Success);
			Assert.Equal("Q9wE", album.Data.NewAlbumId);
		}
	}
}
