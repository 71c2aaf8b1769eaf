/*
 * Starts play from the book menu. OnClick first offers a choice when book images are not loaded.
 * It then picks a route by player state: a new player restarts the book, and a dead player
 * restarts or, if bookmarks exist, chooses between the last bookmark and a restart. Anyone else
 * resumes their current section. Each route ends by loading the "New_GamePage" scene through the
 * scene's BBSceneLoadController.
 */
using UnityEngine;
using System.Collections.Generic;
using Tin;

public class PlayBookButton : MonoBehaviour
{
    /// <summary>
    /// Once set by the "Later" choice, later clicks skip the image prompt for the lifetime of this
    /// component.
    /// </summary>
    bool overrideimages;
    public void OnClick()
    {

        if (!BBGameController.instance.book.ImagesLoaded() && !overrideimages)
        {

            Dictionary<string, System.Action> choices = new Dictionary<string, System.Action>();

            choices["Go to Settings"] = () =>
            {
                OptionsMenu.instance.ShowOptions(null);
                OptionsMenu.instance.ShowWindow("book");
                PopupPanel.instance.Hide();
            };
            choices["Later"] = () =>
            {
                // Hides the prompt, then re-enters OnClick with the override set so play continues
                // past the image check.
                PopupPanel.instance.Hide();
                overrideimages = true;
                OnClick();
            };

            PopupPanel.PopupButtons("Download Book Images?", choices);
            return;
        }

		// Fades background music out when the config limits it to the menu.
		if( ConfigManager.instance.boolForKey("backgroundMusicOnlyInMenu") )
		{
			BBNotificationServer.instance.postNotification( "BBCrossfadeToNothing" );
		}
		
		if ( BBGameController.instance.character.isNewPlayer() )
		{
			RestartBook();
		}
		else if ( BBGameController.instance.deadPlayer() )
		{
			// Player is dead.
			if ( BBGameController.instance.hasPlacedBookmarks() )
			{
				// Player has book marks plants, give the choice.
				ShowBookmarkPopup();
			}
			else
			{
				// Player doesn't have any bookmarks, restart.
				RestartBook();	
			}
		}
		else
		{
			// Player can play, load the last page
			if( BBGameController.instance.IsNonGameBook )
			{
				BBGameController.loadMainBook( null );
			}
            // The section is loaded before the scene loader is looked up, so it stays loaded even
            // if no loader is found.
            BBGameController.instance.loadCurrentCharacterSection();
			BBSceneLoadController sceneLoader = FindObjectOfType(typeof(BBSceneLoadController)) as BBSceneLoadController;
			if ( sceneLoader == null )
			{
				print("CANNOT FIND SCENE LOADER!!");
				return;
			}
			
            sceneLoader.loadLevelInBackground( "New_GamePage" );
		}
	}

    System.Action SetBundleAction(AssetBundleInfo bundle)
    {
        return () =>
        {
            BBGameController.instance.SetImages(null, bundle);
            PopupPanel.instance.Hide();
            OnClick();
        };
    }

    public void RestartBook()
    {
        BBGameController.instance.RestartBook();
			BBSceneLoadController sceneLoader = FindObjectOfType(typeof(BBSceneLoadController)) as BBSceneLoadController;
			if ( sceneLoader == null )
			{
				print("CANNOT FIND SCENE LOADER!!");
				return;
			}
			
            sceneLoader.loadLevelInBackground( "New_GamePage" );
        }
		
		/// <summary>
		/// Two-button choice: button 0 goes to the last bookmark and button 1 restarts; PopupPanel
		/// runs the chosen action before hiding the popup.
		/// </summary>
		public void ShowBookmarkPopup()
		{
			PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("bookmark endgame"));
			PopupPanel.instance.buttonCount = 2;
			PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("bookmark endgame goto last"));
			PopupPanel.instance.SetButtonAction(0, GotoLastBookmark);
			PopupPanel.instance.SetButtonLabel(1, ConfigManager.instance.stringForKey("bookmark endgame restart"));
			PopupPanel.instance.SetButtonAction(1, RestartBook);
			
			PopupPanel.instance.ShowPopup();
		}
		
		public void GotoLastBookmark()
		{
			BBGameController.instance.loadLastBookmark();
			
			BBGameController.instance.loadCurrentCharacterSection();
			BBSceneLoadController sceneLoader = FindObjectOfType(typeof(BBSceneLoadController)) as BBSceneLoadController;
			if ( sceneLoader == null )
			{
				print("CANNOT FIND SCENE LOADER!!");
				return;
			}
			
            sceneLoader.loadLevelInBackground( "New_GamePage" );
		}
	}
