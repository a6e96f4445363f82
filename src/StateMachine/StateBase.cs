/*
 * Base for state machine states. Each holds its target and its own enum value as an int, and every
 * hook defaults to doing nothing or returning no transition.
 */
namespace Util.StateMachine {
	public class StateBase<StateEnumType, TargetType> where StateEnumType : struct, System.IConvertible  {

		protected TargetType m_Target;
		/// <summary>
		/// StateMachine.Init uses this as the array slot, so values must run consecutively from 0.
		/// </summary>
		protected int m_OwnStateEnumValue;
		public int StateEnumValue {
			get { return m_OwnStateEnumValue; }
		}

		public StateBase(TargetType targetTocontrol, int enumValueAsInt) {
			m_Target = targetTocontrol;
			m_OwnStateEnumValue = enumValueAsInt;
		}

		// initialize state
		public virtual void EnterStateFrom(StateEnumType oldState) {
		}

		public virtual void ExitStateTo(StateEnumType newState) {
		}

		// loop
		public virtual void RunFrameUpdate() {
		}

		public virtual void RunFrameLateUpdate() {
		}

		public virtual void RunFrameOnAnimatorMove() {
		}

		/// <summary>
		/// Checked before the local transition; returning true reports the new state through the
		/// ref argument.
		/// </summary>
		public virtual bool ShallPerformAnyGlobalTransition(ref StateEnumType newStateIfTransition) {
			return false;
		}

		/// <summary>
		/// runs in the update method
		/// </summary>
		public virtual bool ShallPerformAnyLocalTransition(ref StateEnumType newStateIfTransition) {
			return false;
		}

	}
}
