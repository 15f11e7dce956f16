using System;
using System.Diagnostics;
using System.Management;
using System.Linq;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using MahApps.Metro.Controls;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;

namespace CpuCores.Specs
{
	/// <summary>
	///     Main window class
	/// </summary>
	public partial class MainWindow : MetroWindow
	{
		private const string KARCH64 = "64-bit";                     // OS name for a 64-bit OS
		private const string KARCH32 = "32-bit";                     // OS name for a 32-bit OS

		/// <summary>
		/// The full album link once an upload has worked; a non-empty value stops further uploads.
		/// </summary>
		private string _imgurLink;

		/// <summary>
		///     Constructor for the main window.
		/// </summary>
		public MainWindow()
		{
			// When Utils.ParseCommandLine returns false the process exits before any window is
			// built.
			if (Utils.ParseCommandLine())
			{
				InitializeComponent();

				CopyMsg.Content = "";
				CopyMsg.Visibility = Visibility.Hidden;
				ProcessingBar.Visibility = Visibility.Hidden;
				ImgurResultsGrid.Visibility = Visibility.Hidden;

				// WMI queries block, so they run off the UI thread; each label write goes through
				// Dispatcher.Invoke because WPF controls may only be touched by the thread that
				// created them.
				new Thread(() => GatherSystemInfo()).Start();
			}
			else
			{
				Environment.Exit(0);
			}
		}

		/// <summary>
		///     Gathers system info from WMI and the like.
		/// </summary>
		private void GatherSystemInfo()
		{
			string osPlatform = GetOsPlatform();
			Dispatcher.Invoke(delegate { OsPlatformLbl.Content = osPlatform; });
			string procName = GetProcessorName();
			Dispatcher.Invoke(delegate { ProcNameLbl.Content = procName; });
			string osVersion = PadStringLines(GetOsVersion());
			Dispatcher.Invoke(delegate { OsVersionLbl.Content = osVersion; });
			string mobo = GetMotherboard();
			Dispatcher.Invoke(delegate { MotherboardLbl.Content = mobo; });
			string procClockSpeed = PadStringLines(GetProcessorClockSpeed());
			Dispatcher.Invoke(delegate { ClockSpeedLbl.Content = procClockSpeed; });
			string diskDrives = PadStringLines(GetDiskDrives());
			Dispatcher.Invoke(delegate { DiskDrivesLbl.Content = diskDrives; });
			string soundDevices = PadStringLines(GetSoundDevices());
			Dispatcher.Invoke(delegate { SoundDevicesLbl.Content = soundDevices; });
			string ram = PadStringLines(GetRam());
			Dispatcher.Invoke(delegate { RamLbl.Content = ram; });
			string nics = PadStringLines(GetNics());
			Dispatcher.Invoke(delegate { NicsLbl.Content = nics; });
			// The loading cover is hidden only after every label is filled.
			Dispatcher.Invoke(delegate { LoadingGrid.Visibility = Visibility.Hidden; });
			// Queries WMI a second time to build the clipboard text; until this finishes
			// TextStatTxt is empty, so Copy Specs copies nothing.
			string specs = GetManualSpecsString();
			Dispatcher.Invoke(delegate { TextStatTxt.Text = specs; });
		}

		/// <summary>
		///     Wrapper to invoke ManagementClass GetInstances method.
		/// </summary>
		/// <param name="id">   The identifier.</param>
		/// <returns>
		///     The ManagementClassProperties.
		/// </returns>
		public ManagementObjectCollection GetManagementClassProperties(string id)
		{
			var mgmtClass = new ManagementClass(id);
			return mgmtClass.GetInstances();
		}

		/// <summary>
		///     Gets manual specs string.
		/// </summary>
		/// <returns>
		///     The manual specs string.
		/// </returns>
		private string GetManualSpecsString()
		{
			var strBldr = new StringBuilder();

			strBldr.AppendLine("CPU");
			AppendTwoSpaces(GetProcessorName(), ref strBldr);
			strBldr.AppendLine();

			strBldr.AppendLine("CLOCK SPEED");
			AppendFourSpaces(GetProcessorClockSpeed(), ref strBldr);
			strBldr.AppendLine();

			strBldr.AppendLine("OPERATING SYSTEM");
			AppendFourSpaces(GetOsVersion(), ref strBldr);
			strBldr.AppendLine();

			strBldr.AppendLine("PLATFORM");
			AppendTwoSpaces(GetOsPlatform(), ref strBldr);
			strBldr.AppendLine();

			strBldr.AppendLine("MOTHERBOARD");
			AppendTwoSpaces(GetMotherboard(), ref strBldr);
			strBldr.AppendLine();

			strBldr.AppendLine("DISK DRIVES");
			AppendFourSpaces(GetDiskDrives(), ref strBldr);
			strBldr.AppendLine();

			strBldr.AppendLine("SOUND DEVICES");
			AppendFourSpaces(GetSoundDevices(), ref strBldr);
			strBldr.AppendLine();

			strBldr.AppendLine("RAM");
			AppendFourSpaces(GetRam(), ref strBldr);
			strBldr.AppendLine();

			strBldr.AppendLine("NETWORK");
			AppendFourSpaces(GetNics(), ref strBldr);
			strBldr.AppendLine();

			return strBldr.ToString();
		}

		/// <summary>
		///     Appends a two spaces.
		/// </summary>
		/// <param name="builderString">    The builder string.</param>
		/// <param name="builder">          [in,out] The builder.</param>
		private void AppendTwoSpaces(string builderString, ref StringBuilder builder)
		{
			builder.Append("  " + builderString + Environment.NewLine);
		}
		
		/// <summary>
		///     Appends the four spaces described by builderList.
		/// </summary>
		/// <param name="builderList">  List of builders.</param>
		/// <param name="builder">      [in,out] The builder.</param>
		private void AppendFourSpaces(List<string> builderList, ref StringBuilder builder)
		{
			// Each item goes on its own line with a two-space indent; an empty list appends
			// nothing.
			foreach (var builderString in builderList)
			{
				AppendTwoSpaces(builderString, ref builder);
			}
		}

		/// <summary>
		///     Removes the trailing white space.
		/// </summary>
		/// <param name="value">    The value.</param>
		/// <returns>
		///     A string.
		/// </returns>
		private string CleanString(string value)
		{
			// value must not be null.
			return value.TrimEnd();
		}

		private string PadStringLines(List<string> builderList)
		{
			// An empty list yields an empty string; trailing spaces and newlines are trimmed.
			return CleanString(string.Join(Environment.NewLine, builderList));
		}

		/// <summary>
		///     Gets NICs.
		/// </summary>
		/// <returns>
		///     The NICs.
		/// </returns>
		private List<string> GetNics()
		{
			List<string> lstNics = new List<string>();

			foreach (var adapter in GetManagementClassProperties("Win32_NetworkAdapterConfiguration"))
			{
				if (adapter["Description"] != null)
				{
					if (adapter["IPEnabled"] != null)
					{
						// Adapters that report IP enabled are listed, except the "RAS Async Adapter"
						// dial-up pseudo-adapter; both properties must be non-null first.
						if (adapter["Description"].ToString() != "RAS Async Adapter" &&
							Convert.ToBoolean(adapter["IPEnabled"]))
						{
							lstNics.Add(adapter["Description"].ToString());
						}
					}
				}
			}

			return lstNics;
		}

		/// <summary>
		///     Gets GPU.
		/// </summary>
		/// <returns>
		///     The GPU.
		/// </returns>
		private List<string> GetGpu()
		{
			List<string> lstGpu = new List<string>();

			var scope = new ManagementScope(@"\\localhost\ROOT\CIMV2\Security\MicrosoftVolumeEncryption");
			scope.Options.EnablePrivileges = true;
			string query = "SELECT * FROM Win32_PnPSignedDriver";
			var objectQuery = new ObjectQuery(query);

			var search = new ManagementObjectSearcher(scope, objectQuery);
			foreach (var taskObject in search.Get())
			{
				string tmpString = taskObject["DeviceID"].ToString();
				// Backslashes are doubled so the ID can sit inside a WQL string.
				tmpString = tmpString.Replace(@"\", @"\\");
				var subStr = tmpString.Split('=');
				// Takes the text after the first '='; an ID without one throws on this index.
				tmpString = subStr[1];
				var winQuery = @"SELECT * from Win32_PnPEntity WHERE DeviceID = " + tmpString;
				var winSearch = new ManagementObjectSearcher(winQuery);
				foreach (var mgmtEntityObject in winSearch.Get())
				{
					var gpuName = mgmtEntityObject["Caption"].ToString();
					lstGpu.Add(gpuName + @" - " + mgmtEntityObject["DeviceID"].ToString());
				}
			}

			return lstGpu;
		}

		/// <summary>
		///     Gets RAM.
		/// </summary>
		/// <returns>
		///     The RAM.
		/// </returns>
		private List<string> GetRam()
		{
			List<string> lstRam = new List<string>();

			foreach (var mgmtObj in GetManagementClassProperties("Win32_PhysicalMemory"))
			{
				lstRam.Add(mgmtObj["Caption"].ToString());
			}

			return lstRam;
		}

		/// <summary>
		///     Gets sound devices.
		/// </summary>
		/// <returns>
		///     The sound devices.
		/// </returns>
		private List<string> GetSoundDevices()
		{
			List<string> lstSoundDevices = new List<string>();

			foreach (var mgmtObj in GetManagementClassProperties("Win32_SoundDevice"))
			{
				lstSoundDevices.Add(mgmtObj["Caption"].ToString());
			}

			return lstSoundDevices;
		}

		/// <summary>
		///     Gets disk drives with their size rounded up to whole gigabytes.
		/// </summary>
		/// <returns>
		///     The disk drives.
		/// </returns>
		private List<string> GetDiskDrives()
		{
			List<string> lstDiskDrives = new List<string>();

			foreach (var mgmtObj in GetManagementClassProperties("Win32_DiskDrive"))
			{
				// A missing Size converts to 0 and shows as 0GB; e.g. 500107862016 bytes /
				// 1073741824 = 465.76, rounded up to 466.
				double size = Math.Ceiling(Convert.ToInt64(mgmtObj["Size"]) / 1073741824D);
				lstDiskDrives.Add(mgmtObj["Caption"].ToString() + " [" + size + "GB]");
			}

			return lstDiskDrives;
		}

		/// <summary>
		///     Gets processor clock speed.
		/// </summary>
		/// <returns>
		///     The processor clock speed.
		/// </returns>
		private List<string> GetProcessorClockSpeed()
		{
			List<string> lstProcClockSpeed = new List<string>();

			List<KeyValuePair<string, double>> lstStore = new List<KeyValuePair<string, double>>();

			foreach (var mgmtObj in GetManagementClassProperties("Win32_Processor"))
			{
				var curSpeed = Convert.ToDouble(mgmtObj["MaxClockSpeed"]);
				lstStore.Add(new KeyValuePair<string, double>(mgmtObj["Caption"].ToString(), curSpeed));
			}

			if (lstStore.Count == 1)
			{
				var existing = lstStore.First();
				// The registry is read only when exactly one processor was returned and its value
				// is above 2147483648; otherwise the WMI values stay as they are.
				if (existing.Value > 2147483648D)
				{
					try
					{
						// Opens the 64-bit registry view, so a 32-bit process reads the same key
						// as a 64-bit one.
						var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
						var subKey = key.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", false);
						if (subKey != null)
						{
							var newSpeedVal = subKey.GetValue("~MHz");
							var newSpeed = 0.0;
							if (newSpeedVal != null)
							{
								// TryParse leaves newSpeed at 0 on unparsable text, which the
								// check below treats as no value.
								double.TryParse(newSpeedVal.ToString(), out newSpeed);
							}
							else
							{
								newSpeedVal = subKey.GetValue("~MHz");
								if (newSpeedVal != null)
								{
									double.TryParse(newSpeedVal.ToString(), out newSpeed);
								}
							}

							if (newSpeed > 0)
							{
								// The registry value replaces the WMI one only when it is larger;
								// adding before removing keeps the list at one entry.
								if (newSpeed > lstStore.First().Value)
								{
									var existingKv = lstStore.First();
									lstStore.Add(new KeyValuePair<string, double>(existingKv.Key, newSpeed));
									lstStore.Remove(existingKv);
								}
							}
						}
					}
					catch
					{
						// ignore
					}
				}
			}

			foreach (KeyValuePair<string, double> kv in lstStore)
			{
				// The speed is in MHz; divides by 1000 and keeps one decimal, e.g. 3600 gives
				// "[3.6GHz]".
				lstProcClockSpeed.Add($"{kv.Key} [{ Math.Round(kv.Value / 1000, 1) }GHz]");
			}

			return lstProcClockSpeed;
		}

		/// <summary>
		///     Gets motherboard.
		/// </summary>
		/// <returns>
		///     The motherboard.
		/// </returns>
		private string GetMotherboard()
		{
			string procInfo = string.Empty;
			string results = string.Empty;
			// With several processors or boards, the last instance read wins; with no baseboard
			// the result is an empty string.
			foreach (var mgmtObj in GetManagementClassProperties("Win32_Processor"))
			{
				procInfo = mgmtObj["ProcessorId"].ToString();
			}

			foreach (var mgmtObj in GetManagementClassProperties("Win32_Baseboard"))
			{
				results = mgmtObj["Manufacturer"] + " " + mgmtObj["Product"] + " (" + procInfo + ")";
			}

			return CleanString(results);
		}

		/// <summary>
		///     Gets OS version.
		/// </summary>
		/// <returns>
		///     The OS version.
		/// </returns>
		private List<string> GetOsVersion()
		{
			List<string> lstOsVersion = new List<string>();
			foreach (var mgmtObj in GetManagementClassProperties("Win32_OperatingSystem"))
			{
				// Win32_OperatingSystem gives its memory size in kilobytes.
				lstOsVersion.Add((Convert.ToInt64(mgmtObj["TotalVisibleMemorySize"]) / 1024 / 1024) +
								 "GB - " +
								 mgmtObj["Caption"] +
								 (string.IsNullOrWhiteSpace(mgmtObj["CSDVersion"]?.ToString())
									 ? ""
									 : @" (" + mgmtObj["CSDVersion"] + @")"));
			}

			return lstOsVersion;
		}

		/// <summary>
		///     Gets the processor name.
		/// </summary>
		/// <returns>
		///     The processor name.
		/// </returns>
		private string GetProcessorName()
		{
			string strProcName = string.Empty;
			foreach (var mgmtObj in GetManagementClassProperties("Win32_Processor"))
			{
				// With several processors only the last name is kept.
				strProcName = mgmtObj["Name"].ToString();
			}

			return CleanString(strProcName);
		}

		/// <summary>
		///     Gets operating system platform (x64 or not).
		/// </summary>
		/// <returns>
		///     The operating system platform.
		/// </returns>
		private string GetOsPlatform()
		{
			string strOsPlatform = string.Empty;
			foreach (var mgmtObj in GetManagementClassProperties("Win32_OperatingSystem"))
			{
				// The bitness comes from the running system, not from the WMI caption.
				string curArch = Environment.Is64BitOperatingSystem ? KARCH64 : KARCH32;

				strOsPlatform = mgmtObj["Caption"].ToString() + " " + curArch;
			}

			return CleanString(strOsPlatform);
		}

		private void CreatePngImageButton_Click(object sender, RoutedEventArgs e)
		{
			CreatePngImage(false);
		}

		/// <summary>
		///     Create the PNG image.
		/// </summary>
		/// <param name="external">	True for an external.</param>
		/// <returns>
		///     The path to the new image.
		/// </returns>
		private string CreatePngImage(bool external)
		{
			string imgPath = string.Empty;
			if (!external)
			{
				var saveFileDialog = new SaveFileDialog {Filter = "PNG Files (.png)|*.png"};
				var result = saveFileDialog.ShowDialog();
				// A cancelled dialog leaves imgPath empty, so nothing is written and an empty
				// string is returned.
				if (result == true)
				{
					imgPath = saveFileDialog.FileName;
				}
			}
			else
			{
				// The share path skips the dialog and writes a fixed file in the working
				// directory.
				imgPath = Path.Combine(Environment.CurrentDirectory, "uploadImg.png");
			}

			if (!string.IsNullOrEmpty(imgPath))
			{
				var height = (int) ImageGrid.ActualHeight;
				var width = (int) ImageGrid.ActualWidth;
				var bmp = new RenderTargetBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
				bmp.Render(ImageGrid);

				BitmapEncoder encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(bmp));

				using (Stream strm = File.Create(imgPath))
				{
					encoder.Save(strm);
				}
			}

			return imgPath;
		}

		/// <summary>
		///     Executes the "button click" action.
		/// </summary>
		/// <param name="sender">   Source of the event.</param>
		/// <param name="e">        Routed event information.</param>
		private async void UploadImageButton_Click(object sender, RoutedEventArgs e)
		{
			await PostToImgur(false);
		}

		/// <summary>
		///     Posts to imgur.
		/// </summary>
		/// <param name="external">         True if external.</param>
		/// <returns>
		///     A Task.
		/// </returns>
		private async Task PostToImgur(bool external)
		{
			// Once a link exists, later calls reuse it and never upload again; only the
			// non-external path shows the overlay.
			if (!string.IsNullOrEmpty(_imgurLink))
			{
				if (!external)
				{
					ImgurResultsGrid.Visibility = Visibility.Visible;
				}

				return;
			}

			var cookies = GetCookieContainer();
			var albumData = new ImgurAlbumData();
			var imageDataJson = new ImgurImageData();
			var result = string.Empty;

			CopyMsg.Content = @"Uploading to imgur";
			CopyMsg.Visibility = Visibility.Visible;
			ProcessingBar.Visibility = Visibility.Visible;
			// A false return means the request failed, and result holds the exception text; an
			// answer with Success false is caught by the second check.
			if (!MakeImgurAlbum(cookies, ref albumData, ref result))
			{
				MessageBox.Show(result, "Imgur Upload Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else
			{
				if (!albumData.Success)
				{
					MessageBox.Show("Upload failed.  Please try again later.",
						"Imgur Upload Error",
						MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
				else
				{
					CopyMsg.Content = @"Generating metadata";
					string image = CreatePngImage(true);
					if (File.Exists(image))
					{
						CopyMsg.Content = @"Processing image and Posting to Imgur";
						try
						{
							// The file read and multipart post run on a worker task; code after the
							// await resumes on the UI thread, so the controls below may be set
							// directly.
							await Task.Factory.StartNew(() =>
							{
								var fileInfo = new FileInfo(image);
								using (var fileStream = new FileStream(fileInfo.FullName, FileMode.Open,
									FileAccess.Read))
								{
									var buffer = new byte[fileStream.Length];
									fileStream.Read(buffer, 0, buffer.Length);

									var formData = new Dictionary<string, object>();
									formData.Add("album", albumData.Data.NewAlbumId);
									formData.Add("image",
										new Utils.FormUpload.FileParameter(buffer, fileInfo.Name,
											MimeMapping.GetMimeMapping(fileInfo.FullName)));

									using (Stream stream = Utils.FormUpload.MultipartFormDataPost(
										"https://api.imgur.com",
										"Mozilla/5.0 AppleWebKit/537.36 (KHTML, like Gecko) Chrome/36.0.1985.125 Safari/537.36",
										formData, cookies).GetResponseStream())
									{
										if (stream != null)
										{
											using (var reader = new StreamReader(stream, Encoding.UTF8))
											{
												var strJson = reader.ReadToEnd();
												imageDataJson = JsonConvert.DeserializeObject<ImgurImageData>(strJson);
											}
										}
									}
								}
							});

							// Both branches store the link; only the button-driven path shows the
							// overlay, the share path just needs the text.
							if (!external)
							{
								ImgurResultsGrid.Visibility = Visibility.Visible;
								ImgurImageText.Text = @"https://imgur.com/a/" + imageDataJson.Data.Hash;
								_imgurLink = ImgurImageText.Text;
							}
							else
							{
								ImgurImageText.Text = @"https://imgur.com/a/" + imageDataJson.Data.Hash;
								_imgurLink = ImgurImageText.Text;
							}
						}
						catch (Exception ex)
						{
							// A network error or an answer without a link ends here, so the image is
							// still deleted and the status below still hidden.
							MessageBox.Show(ex.Message, "Imgur Upload Error", MessageBoxButton.OK, MessageBoxImage.Error);
						}

						// Clean up our image.
						File.Delete(image);
					}
					else
					{
						MessageBox.Show("Unable to save image.  Please contact the developer to resolve this issue.",
							"Imgur Upload Error",
							MessageBoxButton.OK,
							MessageBoxImage.Error);
					}
				}
			}

			// Runs on every path that reaches here, hiding the status text and bar whether the
			// upload worked or not.
			CopyMsg.Content = "";
			CopyMsg.Visibility = Visibility.Hidden;
			ProcessingBar.Visibility = Visibility.Hidden;
		}

		/// <summary>
		///     Gets cookie container.
		/// </summary>
		/// <returns>
		///     The cookie container.
		/// </returns>
		private CookieContainer GetCookieContainer()
		{
			Cookie cookieCookieAllowed = new Cookie();
			Cookie sessionCookie = new Cookie();

			var cookies = new CookieContainer();
			cookieCookieAllowed.Path = @"/";
			cookieCookieAllowed.Domain = @".imgur.com";
			cookieCookieAllowed.Name = @"cookie.cookieAllowed";
			cookieCookieAllowed.Value = GetApiKeyHash();
			cookieCookieAllowed.Expires = DateTime.Now.AddDays(180);

			sessionCookie.Path = @"/";
			sessionCookie.Domain = @".imgur.com";
			sessionCookie.Name = @"session";
			// The session JSON is URL-encoded so its quotes, commas and colons survive inside a
			// cookie value.
			sessionCookie.Value = HttpUtility.UrlEncode(@"{""token"":""YOUR_IMGUR_TOKEN"",""token_created"":" + ToUnixTimestamp(DateTime.Now) + @",""super_user"":false}");
			sessionCookie.Expires = DateTime.Now.AddDays(180);

			cookies.Add(cookieCookieAllowed);
			cookies.Add(sessionCookie);

			return cookies;
		}

		public long ToUnixTimestamp(DateTime target)
		{
			// A local time is turned into UTC first, so the seconds count from 1970 midnight UTC;
			// e.g. 1970-01-02 00:00 UTC gives 86400. Convert.ToInt64 rounds fractional seconds to
			// the nearest whole.
			var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return Convert.ToInt64((target.ToUniversalTime() - date).TotalSeconds);
		}

		/// <summary>
		///     Gets API key hash.
		/// </summary>
		/// <returns>
		///     The API key hash.
		/// </returns>
		private string GetApiKeyHash()
		{
			var sBuilder = new StringBuilder();

			using (SHA256 sha256Hash = SHA256.Create())
			{
				var encoding = Encoding.UTF8;
				// The same fixed text is hashed each run, so the cookie value is always the same
				// 64 lowercase hex characters.
				byte[] data = sha256Hash.ComputeHash(encoding.GetBytes(@"CPUCoresSpecs"));

				foreach (byte b in data)
				{
					sBuilder.Append(b.ToString("x2"));
				}
			}

			return sBuilder.ToString();
		}

		/// <summary>
		///     Make a imgur album.
		/// </summary>
		/// <param name="cookies">	The cookies.</param>
		/// <param name="albumData">	[in,out] The album data returned by imgur.</param>
		/// <param name="error">	[in,out] The error message, if any.</param>
		/// <returns>
		///     True if imgur answered, false if the request failed.
		/// </returns>
		private bool MakeImgurAlbum(CookieContainer cookies, ref ImgurAlbumData albumData, ref string error)
		{
			var newAlbumData = new ImgurAlbumData();
			try
			{
				var task = Task.Factory.StartNew(() =>
				{
					var request = WebRequest.Create(@"https://imgur.com/albumcreate") as HttpWebRequest;
					if (request != null)
					{
						var requestBody = @"apikey=YOUR_IMGUR_API_KEY&token=YOUR_IMGUR_TOKEN";
						request.ContentType = @"application/x-www-form-urlencoded";
						request.Method = @"POST";
						request.CookieContainer = cookies;
						request.Accept = @"application/json, text/javascript, */*; q=0.01";
						request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
						request.UserAgent = @"Mozilla/5.0 AppleWebKit/537.36 (KHTML, like Gecko) Chrome/36.0.1985.125 Safari/537.36";
						request.Referer = @"https://imgur.com/";
						request.KeepAlive = true;

						var headers = request.Headers;
						headers.Add("Accept-Encoding", "gzip, deflate, br");
						headers.Add("Origin", "https://imgur.com/");
						headers.Add("X-Requested-With", "XMLHttpRequest");

						var data = Encoding.ASCII.GetBytes(requestBody);
						request.ContentLength = data.Length;

						using (var stream = request.GetRequestStream())
						{
							stream.Write(data, 0, data.Length);
						}

						var jsonResponse = request.GetResponse() as HttpWebResponse;
						if (jsonResponse != null)
						{
							if (jsonResponse.StatusCode == HttpStatusCode.OK)
							{
								using (var stream = jsonResponse.GetResponseStream())
								{
									if (stream != null)
									{
										using (var reader = new StreamReader(stream, Encoding.UTF8))
										{
											newAlbumData = JsonConvert.DeserializeObject<ImgurAlbumData>(reader.ReadToEnd());
										}
									}
								}
							}
						}
					}
				});

				try
				{
					task.Wait();
				}
				catch (AggregateException ae)
				{
					if (ae.InnerException != null)
					{
						error = ae.InnerException.Message + System.Environment.NewLine + ae.StackTrace;
					}
					else
					{
						error = ae.Message + System.Environment.NewLine + ae.StackTrace;
					}

					// A predicate returning false rethrows the inner exceptions, so the outer
					// catch runs, sets error again and returns false.
					ae.Handle((x) =>
					{
						return false;
					});
				}
			}
			catch (Exception ex)
			{
				if (ex.InnerException != null)
				{
					error = ex.InnerException.Message + System.Environment.NewLine + ex.StackTrace;
				}
				else
				{
					error = ex.Message + System.Environment.NewLine + ex.StackTrace;
				}
				
				return false;
			}

			// A response that deserializes to null leaves albumData unchanged. Either way the
			// caller checks Success.
			if (newAlbumData != null)
			{
				albumData = newAlbumData;
			}

			return true;
		}

		/// <summary>
		///     Executes the "button click" action.
		/// </summary>
		/// <param name="sender">   Source of the event.</param>
		/// <param name="e">        Routed event information.</param>
		private void DismissImgurBtn_Click(object sender, RoutedEventArgs e)
		{
			// Hides the overlay only; the stored link is kept and reused.
			ImgurResultsGrid.Visibility = Visibility.Hidden;
		}

		/// <summary>
		///     Executes the "button click" action.
		/// </summary>
		/// <param name="sender">   Source of the event.</param>
		/// <param name="e">        Routed event information.</param>
		private void CopySpecsButton_Click(object sender, RoutedEventArgs e)
		{
			// Copies whatever TextStatTxt holds, which is empty while gathering is still running.
			Clipboard.SetText(TextStatTxt.Text);
			MessageBox.Show("Specs have been copied to clipboard.",
				"Copy to Clipboard",
				MessageBoxButton.OK,
				MessageBoxImage.Information);
		}

		/// <summary>
		///     Executes the "button click" action.
		/// </summary>
		/// <param name="sender">   Source of the event.</param>
		/// <param name="e">        Routed event information.</param>
		private async void TwitterShareButton_Click(object sender, RoutedEventArgs e)
		{
			await PostToImgur(true);
			// Waits for the upload first so the link is in ImgurImageText; if none has succeeded
			// the text box is empty and the post carries only the message.
			var url = "https://twitter.com/intent/tweet?text=" + HttpUtility.UrlEncode("Check out my specs using #CPUCoresSpecs:") + "%20" + ImgurImageText.Text;
			// Starting a URL opens it in the default browser.
			Process.Start(url);
		}
	}
}
