/*
 * Action kinds and priorities; default(ActionType) is Move, because None comes last in ActionType.
 */
namespace Grid { 
	public enum ActionType {
		Move,
		Attack,
		Block,
		Wait,
		Rotate,
		None
	}

	public enum ActionPriority {
		None,
		Low,
		Medium,
		High,
		Urgent
	}
}
