using Newtonsoft.Json;

namespace CpuCores.Specs
{
	/// <summary>
	///     The JSON answer of an image upload to imgur.
	/// </summary>
	public class ImgurImageData
	{
		[JsonProperty("data")]
		public ImageData Data { get; set; }

		/// <summary>
		///     The data part of the answer: the hash that names the uploaded image.
		/// </summary>
		public class ImageData
		{
			[JsonProperty("hash")]
			public string Hash { get; set; }
		}
	}
}
