/*
 * Shows the download state of a book's image asset bundle. SetBundle chooses the bundle. Update
 * then polls its status every frame to drive the fill image and status text, and hides the bar
 * according to the Hide flags. A click is either handed to ClickProgressAction or opens a
 * confirmation popup that downloads a missing bundle or deletes a stored one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tin;

public class DownloadProgressBar : MonoBehaviour {

	public bool FindCurrentBook = false;

	public bool HideIfBundleMissing = false;
	public bool HideIfDownloaded = false;
	public bool HideDownloadButton = true;

	public AssetBundleInfo Bundle;
	Book book;

	public LocalisedTMP StatusText;
	public Image ProgressImage;
	public Image DownloadImage;
	public List<GameObject> arrows;
	public GameObject BarParent;

	bool shown = false;

	public Action<AssetBundleInfo> ClickProgressAction;

	/// <summary>
	/// With no argument the current game book is used. Its image bundle is taken, or else the first
	/// bundle in bookData. The arrows appear only when the book offers more than one bundle choice.
	/// </summary>
	public void SetBundle(Book b = null){
		if (b != null) {
			book = b;
		} else {
			book = BBGameController.instance.book;
		}

		if (book != null) {
			Bundle = book.GetImageBundle(); 

			if (Bundle == null && book.bookData != null && book.bookData.Bundles.Count > 0) {
				Bundle = book.bookData.Bundles[0];
			}

			foreach (GameObject a in arrows) {
				a.SetActive(book.GetBundleChoices().Length > 1);
			}
		}

		UpdateProgress();
	}

	void Update(){
		if (Bundle == null || Bundle.BundleID == string.Empty) {
			// This path sets Bundle but not book, and the next frame repeats the check while
			// Bundle stays null.
			if (FindCurrentBook && BBGameController.instance != null && BBGameController.instance.book != null) {
				Bundle = BBGameController.instance.book.GetImageBundle();
				Show();
			} else {
			Hide();
			}
			return;
		}
		
		
		switch (Bundle.status) {

			case AssetStatus.CHECKING:
				UpdateProgress();
			// Progress is truncated to a whole percent; 0.456 shows "45%".
			StatusText.SetLabelContent("Checking\n("+ (int)(Bundle.progress *100) +"%)");
			break;
			case AssetStatus.DOWNLOADING:
				UpdateProgress();
				StatusText.SetLabelContent("Downloading\n("+ (int)(Bundle.progress *100) +"%)");
				break;
			case AssetStatus.DOWNLOADED:
				ProgressImage.fillAmount = 1;
				StatusText.SetLabelContent(Bundle.Title);
				if (HideIfDownloaded) {
					Hide();
				}
				break;
			case AssetStatus.READY:
				ProgressImage.fillAmount = 1;
				StatusText.SetLabelContent(Bundle.Title);
				if (HideIfDownloaded) {
					Hide();
				}
				break;
			case AssetStatus.MISSING:
				// UpdateProgress shows the bar, so with HideIfBundleMissing the bar is shown and
				// hidden again in the same frame.
				UpdateProgress();
				StatusText.SetLabelContent("Download\n"+Bundle.Title +" Images");
				if (HideIfBundleMissing) {
					Hide();
				}
				break;
			default:

				break;
		}

		

	}

	/// <summary>
	/// Calling this always re-shows the bar when a bundle exists.
	/// </summary>
	void UpdateProgress(){
		if (Bundle == null) {
			return;
		}
					
		Show();
		ProgressImage.fillAmount = Bundle.progress;
	}

	public void Show(){
		Toggle(true);
		
	}

	public void Hide(){
		Toggle(false);
	}

	public void Toggle(bool? active) {
		// Null flips the current state; true or false sets it.
		shown = active.HasValue ? active.Value : !shown;
		
		BarParent.SetActive(shown);
		if (DownloadImage != null && Bundle != null) {
			// The download image shows only while the bar is shown and HideDownloadButton is off.
			// With no bundle it is left as it was.
			DownloadImage.enabled = (shown && !HideDownloadButton);
		}
	}

	
	public void ClickProgress(){
		if (ClickProgressAction != null) {
			ClickProgressAction(Bundle);
		} else {
			SetActiveAndDownload();
		}

	}
	
	/// <summary>
	/// A MISSING bundle gets a download confirmation. Otherwise, when it is not downloading and
	/// either has a loaded asset or fails the cache check, it gets a delete confirmation. In any
	/// other state nothing happens.
	/// </summary>
	public void SetActiveAndDownload(){
		if (Bundle.status == AssetStatus.MISSING) {

			PopupPanel.PopupButtons(ConfigManager.Get<string>("popup_imagebundle_download").Replace("<bundle>", Bundle.Title),
				new Dictionary<string,Action>{
					{"OK", ()=>{
						BBGameController.instance.SetImages(book,Bundle, true); 
						PopupPanel.instance.Hide(); 
					}}, {"Cancel", ()=>{
						PopupPanel.instance.Hide();
					}}
				});	
		} else if (Bundle.status != AssetStatus.DOWNLOADING && (Bundle.asset != null || !AssetBundleMain.CheckForBundleCache(Bundle,true, Bundle.Title+"/", string.Empty) ) ){

			PopupPanel.PopupButtons(ConfigManager.Get<string>("popup_imagebundle_delete").Replace("<bundle>", Bundle.Title),
				new Dictionary<string,Action>{
					{"OK", ()=>{
						book.UnloadAssets(Bundle,true);
						Bundle.Reset();
						PopupPanel.instance.Hide(); 
					}}, {"Cancel", ()=>{
						PopupPanel.instance.Hide();
					}}
				});
		}

	}

	/// <summary>
	/// The book advances its bundle choice by i. The bar then re-reads the selected bundle and
	/// posts "ImageBundleUpdated" for other listeners.
	/// </summary>
	public void CycleBundle(int i) {
		
		book.CycleImageBundles(i);
		Bundle = book.GetImageBundle();
		UpdateProgress();
		BBNotificationServer.instance.postNotification("ImageBundleUpdated");

	}
}
