// Stands in for Unity's Texture and Texture2D: the image bytes as downloaded (nothing is decoded).
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		private byte[] png;

		internal Texture2D(byte[] data)
		{
			png = data;
		}

		public byte[] EncodeToPNG()
		{
			return png;
		}
	}
}
