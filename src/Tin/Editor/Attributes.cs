using UnityEngine;

namespace Tin.Editor
{
	/// <summary>
	/// Makes the field not visible in the inspector as per OnInspector()
	/// </summary>
	public class Hidden : PropertyAttribute
	{
		public string variableName;
		public int desiredValue;

		public Hidden(){}
		public Hidden(string name, int value)
		{
			this.variableName = name;
			this.desiredValue = value;
		}
	}

	/// <summary>
	/// Attribute carrying an on/off state; Active is the starting value, off unless true is passed.
	/// </summary>
	public class TickNew : PropertyAttribute, TickInterface
	{
		public TickNew(bool a = false)
		{
			Active = a; // default on or off
		}
		public bool Active{ get; set; }
	}

	/// <summary>
	/// Marks a string field that holds a folder path.
	/// </summary>
	public class DropFolder : PropertyAttribute
	{
	}
}
