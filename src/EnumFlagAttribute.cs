/*
 * A PropertyAttribute carrying an optional enum name, set through the string constructor.
 */
using UnityEngine;

// Convenience class
public class EnumFlagAttribute : PropertyAttribute {
	public string enumName;
	
	public EnumFlagAttribute() { }
	
	public EnumFlagAttribute(string name) {
		enumName = name;
	}
}
