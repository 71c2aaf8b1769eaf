/*
 * Generic contract that holds an event flag and its description; T is constrained to EventFlag.
 */
namespace Tin.Events {
	public interface IEventFlag<T> where T : EventFlag {
		EventFlag Flag{ get; set; }
		string Description{ get; set; }
	}
}
