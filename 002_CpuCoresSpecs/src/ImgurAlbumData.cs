using Newtonsoft.Json;

namespace CpuCores.Specs
{
	/// <summary>
	///     The JSON answer of imgur's album creation.
	/// </summary>
	public class ImgurAlbumData
	{
		[JsonProperty("success")]
		public bool Success { get; set; }

		[JsonProperty("data")]
		public AlbumData Data { get; set; }

		/// <summary>
		///     The data part of the answer: the id of the new album.
		/// </summary>
		public class AlbumData
		{
			[JsonProperty("new_album_id")]
			public string NewAlbumId { get; set; }
		}
	}
}
