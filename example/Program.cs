/*
 * Builds one small scene of GameObjects carrying the library's scripts and fills their private
 * fields through EngineLoop.SetSerializedField, as a scene file would. It then drives the scene
 * with EngineLoop.Frame and prints what each script left behind. Every component is added before
 * the first Frame, which runs Awake and Start for all of them in the order added, so
 * StartTimedLookAt and the event callbacks come after Start. Time moves only through Frame.
 * Trigger, gizmo and mouse input are fed in by hand after the timed frames.
 */
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using Util.util;

namespace Util.Example {
	/// <summary>
	/// Plays the engine's part for one small scene and prints what each script computed.
	/// </summary>
	class Program {
		/// <summary>
		/// Seconds passed as deltaTime to each timed frame, so Frames(0.5f) runs five frames and
		/// Frames(1.5f) runs fifteen.
		/// </summary>
		const float FRAME = 0.1f;

		class GameSettings : MonoBehaviourSingleton<GameSettings> {
		}

		/// <summary>
		/// A redirector as the library's user writes one: it hands its events to the receiver.
		/// </summary>
		internal class ButtonRedirector : EventRedirectorBase {
			/// <summary>
			/// Each event refills m_AdditionalInputParams and then passes it, with this redirector
			/// as sender, to m_eventReceiver.
			/// </summary>
			public void Click() {
				FillAdditionalInputParams();
				m_eventReceiver.OnClick(this, m_AdditionalInputParams);
			}

			public void Drag(Vector2 delta) {
				FillAdditionalInputParams();
				m_eventReceiver.OnDrag(this, delta, m_AdditionalInputParams);
			}
		}

		/// <summary>
		/// Each new GameObject joins the scene that EngineLoop runs. position is a world position:
		/// the stub transforms keep their own world pose, so a child's position does not depend on
		/// its parent's.
		/// </summary>
		internal static GameObject Create(string name, Transform parent = null, Vector3 position = default(Vector3)) {
			var gameObject = new GameObject(name);
			gameObject.transform.parent = parent;
			gameObject.transform.position = position;
			return gameObject;
		}

		/// <summary>
		/// A rig whose leg fix sits three levels below the root, with the animator and grounder on
		/// the root and a limb IK ending in each foot.
		/// </summary>
		internal static FixSlidingLegsWithIK CreateLegRig(GameObject root, out LimbIK leftLimb, out LimbIK rightLimb) {
			root.AddComponent<Animator>();
			root.AddComponent<GrounderIK>();
			// The calls are evaluated innermost first: Hips goes under the root, Pelvis under Hips
			// and Legs under Pelvis. The leg fix added to Legs therefore sits three levels below
			// the object holding the Animator and GrounderIK.
			var legs = Create("Legs", Create("Pelvis", Create("Hips", root.transform).transform).transform);
			// The limbs hang directly under the root, not under Legs; their feet start at x = -0.2
			// and x = 0.2.
			leftLimb = Create("LeftLeg", root.transform).AddComponent<LimbIK>();
			rightLimb = Create("RightLeg", root.transform).AddComponent<LimbIK>();
			leftLimb.solver.bone3.transform = Create("LeftFoot", root.transform, new Vector3(-0.2f, 0f, 0f)).transform;
			rightLimb.solver.bone3.transform = Create("RightFoot", root.transform, new Vector3(0.2f, 0f, 0f)).transform;
			var legFix = legs.AddComponent<FixSlidingLegsWithIK>();
			// SetSerializedField throws MissingFieldException if neither the class nor a base
			// class declares the name, so a renamed field fails here at once.
			EngineLoop.SetSerializedField(legFix, "m_LeftLimbIK", leftLimb);
			EngineLoop.SetSerializedField(legFix, "m_RightLimbIK", rightLimb);
			return legFix;
		}

		/// <summary>
		/// Runs seconds / FRAME frames. The 0.001 margin absorbs float rounding in t: after five
		/// steps of 0.1f the sum may sit just below 0.5, which without the margin would run a sixth
		/// frame.
		/// </summary>
		static void Frames(float seconds) {
			for (float t = 0f; t < seconds - 0.001f; t += FRAME) {
				EngineLoop.Frame(FRAME);
			}
		}

		static void Main(string[] args) {
			// ScaleBones: the spine grows to the user scale, its unlisted arm keeps its size.
			var character = Create("Character");
			var spine = Create("Spine", character.transform);
			var arm = Create("Arm", spine.transform);
			var bone = new ScaleBones.BoneAndScale();
			var growth = new AnimationCurve();
			// The curve is linear from (0, 0) to (1, 1). The stub curve joins keys with straight
			// lines and holds the end values outside them, so Evaluate(0.5) gives 0.5 and
			// Evaluate(2) gives 1.
			growth.AddKey(0f, 0f);
			growth.AddKey(1f, 1f);
			EngineLoop.SetSerializedField(bone, "m_Bone", spine.transform);
			EngineLoop.SetSerializedField(bone, "m_UserScaleInfluence", Vector3.one);
			EngineLoop.SetSerializedField(bone, "m_TransitionCurve", growth);
			var scaleBones = character.AddComponent<ScaleBones>();
			EngineLoop.SetSerializedField(scaleBones, "m_BonesToScale", new List<ScaleBones.BoneAndScale> { bone });
			scaleBones.UserScale = new Vector3(2f, 2f, 2f);

			// FixSlidingLegsWithIK: three ancestors above it, the animator and grounder on the root.
			var root = Create("Rig");
			CreateLegRig(root, out LimbIK leftLimb, out LimbIK rightLimb);
			var grounder = root.GetComponent<GrounderIK>();
			Transform leftFoot = leftLimb.solver.bone3.transform;
			Transform rightFoot = rightLimb.solver.bone3.transform;
			// The stub Animator stores floats under the name's hash. Reading by
			// Animator.StringToHash("leftFootSticky") gives 1, and any parameter that was never
			// set reads 0.
			root.GetComponent<Animator>().SetFloat("leftFootSticky", 1f);

			// LookAtUsingFinalIK: a head that looks at a target for one second.
			var headObject = Create("Head", character.transform, new Vector3(0f, 1.7f, 0f));
			var lookAtIK = headObject.AddComponent<LookAtIK>();
			lookAtIK.solver.head.transform = headObject.transform;
			var lookAt = headObject.AddComponent<LookAtUsingFinalIK>();
			var lookTarget = Create("LookTarget", null, new Vector3(3f, 1.7f, 3f));

			// PositionTargetSet with three targets below it.
			var spawnPoints = Create("SpawnPoints");
			for (int i = 0; i < 3; i++) {
				Create("Spawn" + i, spawnPoints.transform, new Vector3(i * 2f, 0f, 0f)).AddComponent<PositionTarget>();
			}
			var positionSet = spawnPoints.AddComponent<PositionTargetSet>();

			// ColliderManager: the door's collider is on only while a player (layer 3) is inside.
			var door = Create("Door");
			// Stub colliders start enabled, so offAtStart shows whether the manager turned the
			// door's collider off during the first frame.
			var doorCollider = door.AddComponent<Collider>();
			var colliderManager = Create("DoorTrigger").AddComponent<ColliderManager>();
			colliderManager.collider = new[] { door };
			// Bit 3 is set (value 8), matching the player's layer 3.
			colliderManager.collisionLayer = 1 << 3;
			var player = Create("Player");
			player.layer = 3;
			var playerCollider = player.AddComponent<Collider>();

			// Markers.
			Create("AnimationPoint", null, new Vector3(1f, 0f, 0f)).AddComponent<AnimationPoint>();
			Create("PlacePoint", null, new Vector3(2f, 0f, 0f)).AddComponent<PlacePoint>();
			Create("RotationPoint", null, new Vector3(3f, 0f, 0f)).AddComponent<RotationPoint>();

			// Event redirection: a button redirects to the receiver on its panel.
			var panel = Create("Panel");
			var receiver = panel.AddComponent<EventRedirectionReceiver>();
			var button = Create("Button", panel.transform).AddComponent<ButtonRedirector>();

			// Mouse listeners: a camera looking down +z at a box in the middle of the screen.
			Create("MainCamera").AddComponent<Camera>();
			// The camera sits at the origin with identity rotation and the stub's 640 x 480
			// pixels. For the mouse at (320, 240), ScreenPointToRay computes x = 2*320/640 - 1 = 0
			// and y = 0. That gives a ray straight along +z, which meets the box's 0.5-radius
			// collider 5 units away.
			var box = Create("Box", null, new Vector3(0f, 0f, 5f));
			box.AddComponent<Collider>();

			EngineLoop.Frame(FRAME);
			lookAt.StartTimedLookAt(lookTarget.transform, 1f);
			// Five frames bring the look-at to 0.5 s, and the weight is read at that point.
			Frames(0.5f);
			float lookAtWeightIn = lookAtIK.solver.IKPositionWeight;
			// The target is read before the feet move 0.5 forward in z. After 1.5 s more, 2 s in
			// all since the look-at started, it is compared with the targets again.
			Vector3 lockedTarget = leftLimb.solver.target.position;
			leftFoot.position = new Vector3(-0.2f, 0f, 0.5f);
			rightFoot.position = new Vector3(0.2f, 0f, 0.5f);
			Frames(1.5f);

			Console.WriteLine("ScaleBones: spine " + spine.transform.localScale + ", unlisted arm " + arm.transform.localScale);
			Console.WriteLine("FixSlidingLegsWithIK: sticky left foot target stays at " + leftLimb.solver.target.position + " (locked at " + lockedTarget + ", foot at " + leftFoot.position + "), free right foot target " + rightLimb.solver.target.position + ", grounder weights " + grounder.weightLeft + "/" + grounder.weightRight);
			Console.WriteLine("LookAtUsingFinalIK: weight " + lookAtWeightIn.ToString("F2") + " after 0.5 s, " + lookAtIK.solver.IKPositionWeight.ToString("F2") + " after 2 s; smoothed target at " + lookAtIK.solver.target.position);

			var ordered = new List<string>();
			for (int i = 0; i < 4; i++) {
				ordered.Add(positionSet.NextOrderedPosition(false)?.name ?? "null");
			}
			positionSet.WarpToRandomPosition(player.transform, true);
			Console.WriteLine("PositionTargetSet: ordered " + string.Join(", ", ordered) + "; player warped to " + player.transform.position);

			bool offAtStart = !doorCollider.enabled;
			// No physics runs here, so trigger events are sent by hand. SendMessage calls
			// OnTriggerEnter on each MonoBehaviour of DoorTrigger that declares it.
			colliderManager.gameObject.SendMessage("OnTriggerEnter", playerCollider);
			bool onInside = doorCollider.enabled;
			colliderManager.gameObject.SendMessage("OnTriggerExit", playerCollider);
			Console.WriteLine("ColliderManager: door collider off at start " + offAtStart + ", on with the player inside " + onInside + ", off again after the player left " + !doorCollider.enabled);

			// Clears the stub's sphere list first, so the list holds only what this pass drew.
			EngineLoop.DrawGizmos();
			var spheres = new List<string>();
			foreach (var sphere in Gizmos.drawnWireSpheres) {
				spheres.Add(sphere.color + " at " + sphere.center + " radius " + sphere.radius);
			}
			Console.WriteLine("Markers: " + string.Join("; ", spheres));

			Console.WriteLine("MonoBehaviourSingleton: instance on \"" + GameSettings.Instance.name + "\"");

			var events = new List<string>();
			receiver.AddOnClickCallback((sender, parameters) => events.Add("click at " + parameters.m_ClickPosition));
			receiver.AddOnDragCallback((sender, delta, parameters) => events.Add("drag by " + delta));
			Input.mousePosition = new Vector3(320f, 240f, 0f);
			button.Click();
			button.Drag(new Vector2(4f, -2f));
			Console.WriteLine("Event redirection: " + string.Join(", ", events));

			var mouse = new List<string>();
			var listeners = new MouseUtil[] {
				new OnClickedListener(box, () => mouse.Add("click")),
				new OnReleaseListener(box, () => mouse.Add("release")),
				new OnAreaClickListener(box, "Box", () => mouse.Add("area click")),
				new OnHoldListener(box, () => mouse.Add("hold"), true),
			};
			// SetMouseButton comes before Frame, and Frame's Input.NextFrame turns it into edges.
			// The button is pressed on frame 1, released on frame 2 and pressed again on frame 3,
			// then held through frames 4 to 6. Each held frame advances Time.time by 1 s and the
			// released one by 0.1 s.
			foreach (bool held in new[] { true, false, true, true, true, true }) {
				Input.SetMouseButton(0, held);
				EngineLoop.Frame(held ? 1f : FRAME);
				foreach (MouseUtil listener in listeners) {
					listener.execute();
				}
			}
			var doubleClick = new DoubleClickListener(() => mouse.Add("double click"));
			doubleClick.execute();
			// The button is still held from the loop, so GetMouseButtonDown is false at both
			// execute calls, which are 0.1 s apart.
			EngineLoop.Frame(FRAME);
			doubleClick.execute();
			var buffered = new BufferedMouseEvent(Input.mousePosition);
			Console.WriteLine("Mouse listeners: " + string.Join(", ", mouse) + "; buffered " + buffered.position + " at " + buffered.timestamp.ToString("HH:mm:ss"));

			if (args.Length == 0) {
				Console.WriteLine("ImageUtil: no image path given, skipped");
			} else {
				Sprite sprite = ImageUtil.createSpriteFromFile(args[0]);
				Console.WriteLine("ImageUtil: sprite " + sprite.rect.width + "x" + sprite.rect.height + " from " + args[0]);
			}
		}
	}
}
