using UnityEngine;

//trying out some extension methods instead of classes to reduce amount of boilerplate code with classes
public static class GameObjectExtensions {

  /// <summary>
  /// Affects direct children only.
  /// </summary>
  public static void setChildrenActive(this GameObject self, bool active) {
    //iterate through children
    foreach(Transform child in self.transform) {
      child.gameObject.SetActive(active);
    }
  }

  /// <summary>
  /// Sets every descendant, depth-first.
  /// </summary>
  public static void setChildrenActiveRecursively(this GameObject self, bool active) {
    //iterate through children
    foreach(Transform child in self.transform) {
      child.gameObject.SetActive(active);
      child.gameObject.setChildrenActiveRecursively(active);
    }
  }

} //end GameObjectExtension
