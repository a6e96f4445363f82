/*
 * Runs one active state out of an array indexed by each state's enum value. Init places the states
 * into slots and sets the start state. PerformStateTransitions asks the current state for a
 * global, then a local, transition and exits the old state before entering the new one. The
 * RunState methods forward frame hooks, and an empty slot makes each call do nothing. Init must
 * come first.
 */
using Logging;

namespace Util.StateMachine {
	public class StateMachine<StateEnumType, TargetType> where StateEnumType : struct, System.IConvertible  {
		protected StateBase<StateEnumType, TargetType>[] m_States = null;
		protected StateEnumType m_StateIndex;

		public string CurrentStateString {
			get {
				int index = System.Convert.ToInt32 (m_StateIndex);
				if (m_States == null || index >= m_States.Length) { // check if init was called and no index out of range
					return "";
				}
				StateBase<StateEnumType, TargetType> state = m_States [index];
				if (state == null) {
					return "";
				}
				return state.GetType ().Name;
			}
		}

		public void Init(StateEnumType initialState, params StateBase<StateEnumType, TargetType>[] states) {
			// There is one slot per passed state, so enum values must lie in 0 to states.Length-1.
			m_States = new StateBase<StateEnumType, TargetType> [states.Length];
			for (int i = 0; i < states.Length; i++) {
				// ignore null states, cast others
				StateBase<StateEnumType, TargetType> state = states [i];
				// A null at index 0 writes null into slot 0, unless a later state also claims
				// value 0 and overwrites it.
				int enumValue = 0;
				if (state == null) {
					if (i == 0) {
						// using "null" is allowed for start state,
						// because (for cases when you are using your own array for passing) states can be optional for certain state-machines
					} else {
						Log.error ("Error: StateMachine.Init with invalid state parameter: null-state only allowed at index=0!");
						continue;
					}
				} else {
					enumValue = state.StateEnumValue;
				}

				// Example: three states valued 0, 1 and 3 give 3 >= 3, so the third is logged and
				// dropped, and slot 2 stays null.
				if (enumValue >= m_States.Length) {
					Log.error ("Error: StateMachine.Init with invalid state parameter: State " + state.GetType () + " has invalid index higher than the number of states! Please specify consecutive indices!");
					continue;
				}
				m_States [enumValue] = state;
			}
			m_StateIndex = initialState;
		}

		public void PerformStateTransitions() {
			StateBase<StateEnumType, TargetType> currentState = m_States[System.Convert.ToInt32(m_StateIndex)];
			if (currentState == null) {
				return;
			}

			// evaluate transitions (global higher prior)
			StateEnumType transitionStateIndex = default(StateEnumType);
			bool isTransition = currentState.ShallPerformAnyGlobalTransition(ref transitionStateIndex);
			if (!isTransition) {
				isTransition = currentState.ShallPerformAnyLocalTransition(ref transitionStateIndex);
			}

			// perform transition
			if (isTransition) {
				StateBase<StateEnumType, TargetType> nextState = m_States [System.Convert.ToInt32 (transitionStateIndex)];
				// Enter receives the old state because m_StateIndex changes only afterwards.
				currentState.ExitStateTo (transitionStateIndex);
				if (nextState != null) { // the optional null start state has nothing to enter
					nextState.EnterStateFrom (m_StateIndex);
				}
				m_StateIndex = transitionStateIndex;
			}
		}

		public void RunStateFrameUpdate() {
			StateBase<StateEnumType, TargetType> state = m_States[System.Convert.ToInt32(m_StateIndex)];
			if (state == null) {
				return;
			}

			state.RunFrameUpdate();
		}

		public void RunStateFrameLateUpdate() {
			StateBase<StateEnumType, TargetType> state = m_States [System.Convert.ToInt32 (m_StateIndex)];
			if (state == null) {
				return;
			}

			state.RunFrameLateUpdate ();
		}

		public void RunStateFrameOnAnimatorMove() {
			StateBase<StateEnumType, TargetType> state = m_States [System.Convert.ToInt32 (m_StateIndex)];
			if (state == null) {
				return;
			}

			state.RunFrameOnAnimatorMove ();
		}
	}
}
