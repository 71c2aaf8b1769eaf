using UnityEngine;

/// <summary>
/// Looks after the save games files of the older engine ("savegameNames" and the "savegames"
/// files beside it in the save folder).
/// </summary>
public class BBSaveGamesController : MonoBehaviour
{
    public void clearSaves()
    {
        foreach (string path in BBSystemHelper.allFilesInDocumentDirectory())
        {
            string file = BBSystemHelper.lastPathComponent(path);
            if (file == BBConstants.BBFILENAME_SAVEGAMES || file.StartsWith(BBConstants.BBSAVEGAMES_PREFIX))
            {
                BBSystemHelper.removeFileAtPath(path);
            }
        }
    }
}
