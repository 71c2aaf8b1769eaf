/*
 * Wipes PlayerPrefs and each file at the top level of the documents directory once the user
 * confirms a two-button popup, then loads scene 0. The popup opens from OnClick or from the
 * console commands factoryreset, reset and fr, which are registered on the inherited
 * commandParser. The console path waits a quarter second through Invoke before showing it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class BBFactoryResetAction : ConsoleCommands
{
    
	public void OnClick()
	{
        showWarning();
    }


	
    public override void registerCommands()
    {
		System.Action<List<string>> factoryResetCommand = args =>
		{
			// Invoke looks the private method up by its name string, so renaming showWarning stops
			// these commands from working.
			Invoke("showWarning",.25f);
		};
		
		
		commandParser.registerCommand("factoryreset", factoryResetCommand );
		commandParser.registerCommand("reset", factoryResetCommand );
		commandParser.registerCommand("fr", factoryResetCommand );
		
        
    }
	
    private void showWarning()
    {
        Debug.Log("show warning");
        // This closes the console before the popup appears; it is skipped when no parser is set,
        // such as when the call comes from OnClick.
        if(commandParser!=null)
        {
            commandParser.parseCommand("close");
        }
        
        PopupPanel.instance.SetPopupContents("This will sandblast your install, removing all settings and save files. As close to deleting and reinstalling as you can get.\nIt will also close the app, you will have to relaunch it.");
        // The count is set first; the labels and actions for buttons 0 and 1 are then filled
        // below.
        PopupPanel.instance.buttonCount = 2;
        System.Action resetAction = () =>
        {
            PlayerPrefs.DeleteAll();
            
            string documentsDir = BBSystemHelper.documentsDirectory();
            // GetFiles lists only files directly in this directory, so subdirectories and their
            // contents survive.
            string[] filePaths = Directory.GetFiles(documentsDir);
            
            foreach(string f in filePaths)
            {
                File.Delete(f);
            }
            // What is still held in memory would otherwise be written back on quit.
            Tin.Data.LoadDataBlocks();
            // Reloading the player's data and clearing the game cache serve the same purpose, and
            // both finish before scene 0 is loaded.
            BBGameController.instance.Player.LoadData();
            BBGameController.clearCache();
            
            
            
            Application.LoadLevel(0);
        };
        
        // Cancel is an empty action, so choosing it changes nothing.
        System.Action cancelAction = () =>
        {
        };

        
        PopupPanel.instance.SetButtonLabel(0, "Lets do this" );
        PopupPanel.instance.SetButtonAction(0, resetAction );
        
        PopupPanel.instance.SetButtonLabel(1, "Um. no." );
        PopupPanel.instance.SetButtonAction(1, cancelAction );
        

        PopupPanel.instance.ShowPopup();

    }
}
