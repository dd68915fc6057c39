// Stand-in for UnityEngine.TouchScreenKeyboard and TouchScreenKeyboardType: the device's on-screen keyboard. Nothing is shown; the
// player's part on the device (typing, then done or cancel) is taken through the stand-in calls Type, Done and Cancel on the
// keyboard last opened (TouchScreenKeyboard.opened).
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default }

	public class TouchScreenKeyboard
	{
		public enum Status { Visible, Done, Canceled }

		public string text { get; private set; }
		public Status status { get; private set; }
		public int characterLimit { get; private set; }

		/// <summary>Opens the keyboard on the text; a characterLimit above 0 is the longest text it takes.</summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder, int characterLimit)
		{
			opened = new TouchScreenKeyboard { text = text, characterLimit = characterLimit };
			return opened;
		}

		// Stand-in only: the device's part.
		public static TouchScreenKeyboard opened { get; private set; }

		/// <summary>The player clears the field and types the text; the keyboard takes no more than its characterLimit.</summary>
		public void Type(string typed) { text = characterLimit > 0 && typed.Length > characterLimit ? typed.Substring(0, characterLimit) : typed; }

		public void Done() { status = Status.Done; }

		public void Cancel() { status = Status.Canceled; }
	}
}
