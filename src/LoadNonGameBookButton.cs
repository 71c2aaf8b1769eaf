/*
 * On click, loads the assigned cloud book into the game controller, parses its metadata, then
 * opens it as a non-game book.
 */
using Tin;

public class LoadNonGameBookButton : UnityEngine.MonoBehaviour {

	public BookSetup bookSetup;
	public MercuryCloudBook cloudBookSetup;
	public string bookName;
	public bool launchedFromMain = true;

	public void OnClick()
	{
		BBGameController.SetBookFromCloud(cloudBookSetup, false);
		BBGameController.instance.book.ParseMeta();
		BBGameController.instance.OpenNonGameBook(BBGameController.instance.book, launchedFromMain);
	}
}
