/*
 * Tests for a countdown timer, a state machine built from StateBase subclasses, and a singleton
 * base. RecordingState writes each enter, exit and update into one shared list, so each state
 * machine test checks the exact call order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Util;
using Util.StateMachine;
using Util.util;
using Xunit;

// The engine stand-in keeps one scene, one clock and one console, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Util.Tests {
	public class CoreTests {
		public enum Phase { Idle, Walk, Run }

		/// <summary>
		/// Passes the log to the base as its target. A transition field that is set is reported as
		/// a pending global or local move, and a null one leaves the proposed state unchanged.
		/// </summary>
		class RecordingState : StateBase<Phase, List<string>> {
			public Phase? globalTransition;
			public Phase? localTransition;

			public RecordingState(List<string> log, Phase phase) : base(log, (int)phase) { }

			public override void EnterStateFrom(Phase oldState) { m_Target.Add("enter " + (Phase)StateEnumValue + " from " + oldState); }
			public override void ExitStateTo(Phase newState) { m_Target.Add("exit " + (Phase)StateEnumValue + " to " + newState); }
			public override void RunFrameUpdate() { m_Target.Add("update " + (Phase)StateEnumValue); }

			public override bool ShallPerformAnyGlobalTransition(ref Phase newState) {
				newState = globalTransition ?? newState;
				return globalTransition != null;
			}

			public override bool ShallPerformAnyLocalTransition(ref Phase newState) {
				newState = localTransition ?? newState;
				return localTransition != null;
			}
		}

		class Registry : SingletonBase<Registry> {
			public static int s_Built;
			private Registry() { s_Built++; }
		}

		[Fact]
		public void TimerResetsAndCallsBackOrStopsAtZero() {
			int calls = 0;
			var repeating = new CountDownTimer(1f, () => calls++);
			Assert.False(repeating.Step(0.6f));
			// 0.6 + 0.6 = 1.2 passes one second on the second step, which fires the callback and
			// refills RemainingTime to the full 1 instead of keeping 0.2.
			Assert.True(repeating.Step(0.6f));
			Assert.Equal(1, calls);
			Assert.Equal(1f, repeating.RemainingTime);

			var once = new CountDownTimer(1f, false);
			CountDownTimer.CallbackMethod callback = () => calls++;
			once.AddOnElapsedCallback(callback);
			// The delegate is added twice, yet calls only goes from 1 to 2, so a repeated
			// registration gives one call. This timer, built with false, stays at zero.
			once.AddOnElapsedCallback(callback);
			Assert.True(once.Step(1.5f));
			Assert.Equal(0f, once.RemainingTime);
			Assert.False(once.Step(1f));
			Assert.Equal(2, calls);
		}

		[Fact]
		public void StateMachineTakesGlobalTransitionFirstAndExitsBeforeEnteringEvenTheNullStartState() {
			var log = new List<string>();
			var idle = new RecordingState(log, Phase.Idle) { globalTransition = Phase.Run, localTransition = Phase.Walk };
			var machine = new StateMachine<Phase, List<string>>();
			// States are passed as Run, Idle, Walk, yet the Idle instance logs first, so the
			// machine matches states by their enum value, not by argument order. Idle's global
			// move wins over its local one.
			machine.Init(Phase.Idle, new RecordingState(log, Phase.Run), idle, new RecordingState(log, Phase.Walk));

			machine.PerformStateTransitions();
			machine.PerformStateTransitions();
			machine.RunStateFrameUpdate();

			Assert.Equal(new[] { "exit Idle to Run", "enter Run from Idle", "update Run" }, log);

			var optionalStart = new StateMachine<Phase, List<string>>();
			// A null first entry is accepted. Moving to it logs Walk's exit with no enter and
			// leaves an empty state string.
			optionalStart.Init(Phase.Walk, null, new RecordingState(log, Phase.Walk) { localTransition = Phase.Idle });
			optionalStart.PerformStateTransitions();
			optionalStart.RunStateFrameUpdate();
			Assert.Equal("exit Walk to Idle", log[3]);
			Assert.Equal("", optionalStart.CurrentStateString);
		}

		[Fact]
		public void StateMachineInitReportsNullStateAfterFirstAndSkipsIt() {
			var errors = new StringWriter();
			TextWriter console = Console.Error;
			// Restored in finally because the console is shared by the whole run.
			Console.SetError(errors);
			var machine = new StateMachine<Phase, List<string>>();
			try {
				machine.Init(Phase.Idle, new RecordingState(new List<string>(), Phase.Idle), null);
			} finally {
				Console.SetError(console);
			}

			Assert.Contains("null-state only allowed at index=0", errors.ToString());
			Assert.Equal("RecordingState", machine.CurrentStateString);
		}

		[Fact]
		public void SingletonIsBuiltOnceThroughPrivateConstructor() {
			Assert.Same(Registry.Instance, Registry.Instance);
			// The count is static, so it reads 1 only if no other test has built the singleton.
			Assert.Equal(1, Registry.s_Built);
		}
	}
}
