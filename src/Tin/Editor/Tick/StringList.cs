/*
 * Wraps an array of String toggles from the same namespace, exposing each one's Active flag by
 * index; the setter honours each entry's lock.
 */
using System;
using UnityEngine;
using Tin;

namespace Tin.Editor.Tick
{
	[Serializable]
	public class StringList
	{
		public String[] Ticks;

		public StringList()
		{

		}

		public int Length
		{
			get { return Ticks.Length; }
		}

		public bool this[int i]
		{
			get
			{
				return Ticks[i].Active;
			}
			set
			{
				Ticks[i].Active = value;
			}
		}
	}
}
