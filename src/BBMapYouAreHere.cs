/*
 * Places a token on a grid of rows by cols cells spanning width by height, from an "x,y" string;
 * OnDrawGizmos outlines that area in the editor and moves the token when moveTokenNow is ticked.
 */
using UnityEngine;

public class BBMapYouAreHere : MonoBehaviour
{
    public GameObject token;
    public bool moveTokenNow;
    public string locationString = "10.5,1.5";
    public float rows = 27;
    public float cols = 22;
    public float width = 500;
    public float height = 500;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.matrix = transform.localToWorldMatrix;

        Gizmos.DrawWireCube(new Vector3(width / 2, height / 2, 0), new Vector3(width, height, 50));

        if (moveTokenNow)
        {
            reposition(locationString);
            moveTokenNow = false;
        }
    }

    void panelWillAppear()
    {
        string location = BBGameController.instance.character.mapPosition;
        Debug.Log("SHOW MAP LOCATION: " + location);
        reposition(location);
    }

    public Vector2 parsedPosition(string positionString)
    {
        string[] components = positionString.Split(',');
        if (components.Length != 2)
        {
            // Anything but exactly two parts gives (0,0), which puts the token at the top-left
            // corner (0, height).
            return new Vector2(0, 0);
        }

        float tempX = BBSystemHelper.floatFromHashObject(components[0]);
        float tempY = BBSystemHelper.floatFromHashObject(components[1]);
        return new Vector2(tempX, tempY);
    }

    public void reposition(string positionString)
    {
        // A null string keeps and reapplies the last location.
        if (positionString != null)
        {
            locationString = positionString;
        }

        Vector2 positionVector = parsedPosition(locationString);
        float cellHeight = height / rows;
        float cellWidth = width / cols;
        // Y counts down from the top. With the defaults "10.5,1.5", 22 cols, 27 rows and 500x500,
        // x = 500/22*10.5 ≈ 238.6 and y = 500 - 500/27*1.5 ≈ 472.2.
        Vector3 tokenPoint = new Vector3((cellWidth * positionVector.x), height - (cellHeight * positionVector.y), 0);
        token.transform.localPosition = tokenPoint;
    }

}
