/*
 * Yieldable load operation: MoveNext stays true until IsDone, so a coroutine waiting on it resumes
 * only after completion.
 */
using UnityEngine;
using System.Collections;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update();

		public abstract bool IsDone();

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return !IsDone();
		}

		public void Reset()
		{
		}
	}
}
