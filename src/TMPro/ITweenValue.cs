/*
 * Internal tween target that applies a completion fraction, with a duration, a time-scale choice,
 * and a validity check.
 */
namespace TMPro
{
	internal interface ITweenValue
	{
		void TweenValue(float floatPercentage);

		bool ignoreTimeScale { get; }
		float duration { get; }
		
		bool ValidTarget();
	}
}
