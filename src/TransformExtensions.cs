using UnityEngine;

//trying out some extension methods to reduce code boilerplate
public static class TransformExtensions {
    //extensions for custom methods for Transform

    //set transform's local positions by manipulating one axis
    public static void setLocalPositionX(this Transform self,float newValue) {
        //sets local pos x to a new value
        self.localPosition = new Vector3(newValue,self.localPosition.y,self.localPosition.z);
    }
    /// <summary>
    /// Vector3 is a value type, so the whole localPosition is rebuilt with the other axes kept.
    /// </summary>
    public static void setLocalPositionY(this Transform self, float newValue) {
        //sets local pos y to a new value
        self.localPosition = new Vector3(self.localPosition.x, newValue, self.localPosition.z);
    }
    public static void setLocalPositionZ(this Transform self, float newValue) {
        //sets local pos z to a new value
        self.localPosition = new Vector3(self.localPosition.x, self.localPosition.y, newValue);
    }
    /// <summary>
    /// Sets self first, then every descendant.
    /// </summary>
    public static void moveToLayerRecursively(this Transform self, int layer)
    {
        self.gameObject.layer = layer;

        foreach (Transform child in self)        
            child.moveToLayerRecursively(layer);
        
    }
}
