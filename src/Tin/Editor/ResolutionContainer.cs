using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Tin.Editor
{
  /// <summary>
  /// A container (potentially loaded from XML) for resolution sets.
  /// </summary>
  public class ResolutionContainer : ScriptableObject
  {
    public string Name;
    public List<Tick.VectorNamed> Res;
    public bool Reverse;

    [Space]
    public QuickButton save = new QuickButton("Save to XML", t =>
    {
    }, new object[0]);

    /// <summary>
    /// Maps each named entry to its Vector2 and keeps the list order.
    /// </summary>
    public List<Vector2> ResOutput()
    {
      return Res.Select(x => x.Value).ToList();
    }
  }
}
