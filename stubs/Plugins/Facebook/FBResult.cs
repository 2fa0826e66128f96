// Stand-in for the Facebook SDK's FBResult (what a login callback receives).
namespace Facebook
{
	public class FBResult
	{
		public string Text;
		public string Error;

		public FBResult(string text, string error)
		{
			Text = text;
			Error = error;
		}
	}
}
