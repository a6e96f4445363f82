/*
 * Scene-level tests: each builds objects with Create, advances simulated frames through EngineLoop
 * and asserts on transforms, IK solver values, input callbacks or drawn gizmos. They cover mouse
 * and redirected UI events, image loading, bone scaling, foot and look-at IK, ordered spawn
 * points, layer-masked trigger counting and marker gizmos. The helpers bundle repeated frame
 * stepping, a vector tolerance check and one input frame followed by listener polling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RootMotion.FinalIK;
using UnityEngine;
using Util.util;
using static Util.Example.Program;
using Xunit;

namespace Util.Tests {
	/// <summary>
	/// Each test builds its own scene and lets the engine stand-in run its frames.
	/// </summary>
	public class SceneTests {
		// A 3x2 red PNG.
		const string PNG = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==";

		class SceneSettings : MonoBehaviourSingleton<SceneSettings> { }
		class CreatedSettings : MonoBehaviourSingleton<CreatedSettings> { }

		/// <summary>
		/// xUnit builds a new instance for every test, so each test starts with an empty scene.
		/// </summary>
		public SceneTests() {
			EngineLoop.NewScene();
		}

		static void Frames(int count, float deltaTime = 0.1f) {
			for (int i = 0; i < count; i++) {
				EngineLoop.Frame(deltaTime);
			}
		}

		static void AssertNear(Vector3 expected, Vector3 actual) {
			Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + ", got " + actual);
		}

		/// <summary>
		/// Input is set before the frame and listeners run after it, so each listener sees the
		/// button state of the frame just simulated.
		/// </summary>
		static void MouseFrame(bool held, float deltaTime, params MouseUtil[] listeners) {
			Input.SetMouseButton(0, held);
			EngineLoop.Frame(deltaTime);
			foreach (MouseUtil listener in listeners) {
				listener.execute();
			}
		}

		/// <summary>
		/// The box sits five units ahead of the camera. Later tests treat the mouse at (320, 240)
		/// as over it and at (0, 0) as off it.
		/// </summary>
		static GameObject CameraAndBox() {
			Create("MainCamera").AddComponent<Camera>();
			var box = Create("Box", null, new Vector3(0f, 0f, 5f));
			box.AddComponent<Collider>();
			Input.mousePosition = new Vector3(320f, 240f, 0f);
			return box;
		}

		[Fact]
		public void SingletonFindsSceneInstanceElseCreatesOne() {
			var existing = Create("Settings").AddComponent<SceneSettings>();

			Assert.Same(existing, SceneSettings.Instance);
			// No CreatedSettings exists in the scene, so Instance makes a new object with this
			// name and then keeps returning it.
			Assert.Equal("MultiSceneReferenceSingleton", CreatedSettings.Instance.name);
			Assert.Same(CreatedSettings.Instance, CreatedSettings.Instance);
		}

		[Fact]
		public void RedirectorReachesParentReceiverWhichCallsEachCallbackOnce() {
			var panel = Create("Panel");
			var receiver = panel.AddComponent<EventRedirectionReceiver>();
			var button = Create("Button", panel.transform).AddComponent<ButtonRedirector>();
			EngineLoop.Frame(0.1f);
			var events = new List<string>();
			EventRedirectionReceiver.OnClickCallback onClick = (sender, parameters) => events.Add("click at " + parameters.m_ClickPosition);
			receiver.AddOnClickCallback(onClick);
			// Added twice but expected once in the events list, so a duplicate click registration
			// gives one call. The click position is the current mouse position.
			receiver.AddOnClickCallback(onClick);
			receiver.AddOnDragCallback((sender, delta, parameters) => events.Add("drag by " + delta));

			Input.mousePosition = new Vector3(10f, 20f, 0f);
			button.Click();
			button.Drag(new Vector2(4f, 0f));

			Assert.Equal(new[] { "click at (10.00, 20.00)", "drag by (4.00, 0.00)" }, events);
		}

		[Fact]
		public void MouseListenersFireOnTheTarget() {
			var box = CameraAndBox();
			var fired = new List<string>();
			var listeners = new MouseUtil[] {
				new OnClickedListener(box, () => fired.Add("click")),
				new OnReleaseListener(box, () => fired.Add("release")),
				new OnAreaClickListener(box, "Box", () => fired.Add("area click")),
				new OnHoldListener(box, () => fired.Add("hold"), true),
			};

			// A quick press and release fires click, release and area click on the release frame,
			// in array order. Seven held frames of one second each give a single hold.
			MouseFrame(true, 0.1f, listeners);
			MouseFrame(false, 0.1f, listeners);
			for (int i = 0; i < 7; i++) {
				MouseFrame(true, 1f, listeners);
			}
			var doubleClick = new DoubleClickListener(() => fired.Add("double click"));
			doubleClick.execute();
			// The two checks 0.5 seconds apart count as one double click.
			EngineLoop.Frame(0.5f);
			doubleClick.execute();

			Assert.Equal(new[] { "click", "release", "area click", "hold", "double click" }, fired);
		}

		[Fact]
		public void ClickMissingTheTargetOrHeldOverOneSecondFiresNothing() {
			var box = CameraAndBox();
			var fired = new List<string>();
			var listeners = new MouseUtil[] {
				new OnClickedListener(box, () => fired.Add("click")),
				new OnAreaClickListener(box, "Box", () => fired.Add("area click")),
			};

			Input.mousePosition = new Vector3(0f, 0f, 0f);
			// A press and release off the box fires nothing. The next press on the box is held
			// through a one-second frame before release, which is too long for a click.
			MouseFrame(true, 0.1f, listeners);
			MouseFrame(false, 0.1f, listeners);
			Input.mousePosition = new Vector3(320f, 240f, 0f);
			MouseFrame(true, 0.1f, listeners);
			MouseFrame(true, 1f, listeners);
			MouseFrame(false, 0.1f, listeners);

			Assert.Empty(fired);
		}

		[Fact]
		public void ImagesDecodeToTheirSize() {
			byte[] png = Convert.FromBase64String(PNG);
			string path = Path.GetTempFileName();
			File.WriteAllBytes(path, png);
			try {
				Sprite sprite = ImageUtil.createSpriteFromFile(path);
				Assert.Equal(new Rect(0f, 0f, 3f, 2f), sprite.rect);
				Assert.Equal(new Vector2(0.5f, 0.5f), sprite.pivot);
			} finally {
				File.Delete(path);
			}
			Assert.Equal(3f, ImageUtil.createSpriteFromBytes(png).rect.width);
			Texture texture = ImageUtil.createTextureFromBytes(png);
			Assert.Equal((3, 2), (texture.width, texture.height));
		}

		[Fact]
		public void ImagesThatDoNotDecodeOrExistGiveNoImage() {
			// Bytes that do not decode give a zero-width texture rather than an exception. A
			// missing file throws instead.
			Assert.Equal(0, ImageUtil.createTextureFromBytes(new byte[] { 1, 2, 3, 4 }).width);
			Assert.Throws<FileNotFoundException>(() => ImageUtil.createSpriteFromFile(Path.Combine(Path.GetTempPath(), "missing-image.png")));
		}

		[Fact]
		public void ScaleBonesGrowsByUserScaleInfluenceFromThePresentScaleAndCompensatesUnlistedChild() {
			var character = Create("Character");
			var spine = Create("Spine", character.transform);
			var arm = Create("Arm", spine.transform);
			var neck = Create("Neck", spine.transform);
			var growth = new AnimationCurve();
			growth.AddKey(0f, 0f);
			growth.AddKey(1f, 1f);
			var spineScale = new ScaleBones.BoneAndScale();
			EngineLoop.SetSerializedField(spineScale, "m_Bone", spine.transform);
			// Influence scales how far each axis follows UserScale: target = 1 + (2 − 1) ×
			// influence = (1.5, 2, 1).
			EngineLoop.SetSerializedField(spineScale, "m_UserScaleInfluence", new Vector3(0.5f, 1f, 0f));
			EngineLoop.SetSerializedField(spineScale, "m_TransitionCurve", growth);
			var neckScale = new ScaleBones.BoneAndScale();
			// The neck entry keeps its default influence, so it is listed but never grows.
			EngineLoop.SetSerializedField(neckScale, "m_Bone", neck.transform);
			var scaleBones = character.AddComponent<ScaleBones>();
			EngineLoop.SetSerializedField(scaleBones, "m_BonesToScale", new List<ScaleBones.BoneAndScale> { spineScale, neckScale });
			scaleBones.UserScale = new Vector3(2f, 2f, 2f);

			Frames(3, 0.25f);
			// Three frames bring the spine halfway, to (1.25, 1.5, 1). The unlisted arm gets the
			// reciprocal per axis, 1/1.25 = 0.8 and 1/1.5, which keeps its world size.
			AssertNear(new Vector3(1.25f, 1.5f, 1f), spine.transform.localScale);
			AssertNear(new Vector3(0.8f, 1f / 1.5f, 1f), arm.transform.localScale);

			Frames(4, 0.25f);
			AssertNear(new Vector3(1.5f, 2f, 1f), spine.transform.localScale);
			AssertNear(new Vector3(1f / 1.5f, 0.5f, 1f), arm.transform.localScale);
			// The neck is listed, so, unlike the arm, it gets no compensating scale.
			AssertNear(Vector3.one, neck.transform.localScale);

			scaleBones.UserScale = Vector3.one;
			Frames(2, 0.25f);
			scaleBones.UserScale = new Vector3(2f, 2f, 2f);
			Frames(2, 0.25f);
			// After dropping to one and rising again, the spine is at neither the earlier halfway
			// value nor the settled (1.5, 2, 1). The result depends on the path taken, not only on
			// the final UserScale.
			AssertNear(new Vector3(1.453125f, 1.625f, 1f), spine.transform.localScale);
		}

		[Fact]
		public void StickyFootStaysOnSavedPoseAndFollowsTheBoneBelowThreshold() {
			var root = Create("Rig");
			var legFix = CreateLegRig(root, out LimbIK leftLimb, out LimbIK rightLimb);
			var animator = root.GetComponent<Animator>();
			var grounder = root.GetComponent<GrounderIK>();
			Transform leftFoot = leftLimb.solver.bone3.transform;
			Transform rightFoot = rightLimb.solver.bone3.transform;
			EngineLoop.SetSerializedField(legFix, "m_LeftFootOnGroundAnimatorParamName", "leftPlanted");
			EngineLoop.SetSerializedField(legFix, "m_RightFootOnGroundAnimatorParamName", "rightPlanted");
			animator.SetFloat("leftPlanted", 1f);
			animator.SetFloat("rightPlanted", 0.3f);

			EngineLoop.Frame(0.1f);
			leftFoot.position = new Vector3(-0.2f, 0f, 0.5f);
			leftFoot.rotation = new Quaternion(0f, 0.7071068f, 0f, 0.7071068f);
			rightFoot.position = new Vector3(0.2f, 0f, 0.5f);
			EngineLoop.Frame(0.1f);

			// Left is planted at 1, so its target keeps the pose saved on the first frame,
			// position and identity rotation, though the foot has since moved and turned.
			AssertNear(new Vector3(-0.2f, 0f, 0f), leftLimb.solver.target.position);
			Assert.Equal(1f, leftLimb.solver.target.rotation.w, 5);
			// Right at 0.3 is below the plant threshold, so its target follows the bone, and its
			// position weight equals the parameter.
			AssertNear(new Vector3(0.2f, 0f, 0.5f), rightLimb.solver.target.position);
			Assert.Equal((1f, 1f), (leftLimb.solver.IKPositionWeight, leftLimb.solver.IKRotationWeight));
			Assert.Equal(0.3f, rightLimb.solver.IKPositionWeight);
			Assert.Equal(0f, grounder.weightLeft);
			// Each grounder weight is one minus its parameter: 1 − 1 = 0 and 1 − 0.3 = 0.7.
			Assert.Equal(0.7f, grounder.weightRight, 5);

			animator.SetFloat("leftPlanted", 0.5f);
			EngineLoop.Frame(0.1f);
			// Lowering left to 0.5 releases the saved pose, so the target moves to the foot and
			// the grounder takes 0.5.
			AssertNear(new Vector3(-0.2f, 0f, 0.5f), leftLimb.solver.target.position);
			Assert.Equal(0.5f, grounder.weightLeft);
		}

		[Fact]
		public void LookAtWeightFadesInThenOutWhenTimeIsUpOrEndedAndInAgainOnRestart() {
			var head = Create("Head", Create("Body").transform, new Vector3(0f, 1.7f, 0f));
			var lookAtIK = head.AddComponent<LookAtIK>();
			lookAtIK.solver.head.transform = head.transform;
			var lookAt = head.AddComponent<LookAtUsingFinalIK>();
			var target = Create("Target", null, new Vector3(3f, 1.7f, 3f));
			EngineLoop.Frame(0.1f);

			lookAt.StartTimedLookAt(target.transform, 1f);
			// Two frames in, the IK target has moved part way from its start toward the target,
			// about 4.24 units from the head, and the weight is still rising.
			Frames(2);
			float distance = (lookAtIK.solver.target.position - target.transform.position).magnitude;
			Assert.InRange(distance, 0.1f, 3.9f);
			Assert.InRange(lookAtIK.solver.IKPositionWeight, 0.01f, 0.99f);
			Frames(4);
			Assert.Equal(1f, lookAtIK.solver.IKPositionWeight);
			// The one-second timed look has run out, so the weight has faded back to zero while
			// the IK target rests on the object.
			Frames(10);
			Assert.Equal(0f, lookAtIK.solver.IKPositionWeight);
			Assert.InRange((lookAtIK.solver.target.position - target.transform.position).magnitude, 0f, 0.01f);
			lookAt.StartLookAt(target.transform);
			Frames(6);
			Assert.Equal(1f, lookAtIK.solver.IKPositionWeight);

			// Switching to another target while looking keeps the weight at one instead of fading
			// out and in again.
			lookAt.StartLookAt(Create("Other", null, new Vector3(-3f, 1.7f, 3f)).transform);
			Frames(6);
			Assert.Equal(1f, lookAtIK.solver.IKPositionWeight);
			lookAt.EndLookAt();
			Frames(6);
			Assert.Equal(0f, lookAtIK.solver.IKPositionWeight);
		}

		[Fact]
		public void PositionTargetsComeInOrderLoopingOrEndingAndWarpToOne() {
			var set = Create("Targets");
			for (int i = 0; i < 3; i++) {
				var target = Create("Target" + i, set.transform, new Vector3(i, 0f, 0f));
				target.transform.rotation = new Quaternion(0f, 0f, i * 0.5f, 1f);
				target.AddComponent<PositionTarget>();
			}
			var positions = set.AddComponent<PositionTargetSet>();
			EngineLoop.Frame(0.1f);

			var names = new List<string>();
			for (int i = 0; i < 5; i++) {
				// Without looping, the fourth and fifth calls return null once the last target has
				// been given.
				names.Add(positions.NextOrderedPosition(false)?.name);
			}
			for (int i = 0; i < 4; i++) {
				// Looping starts again at Target0 after the ended run and wraps after Target2.
				names.Add(positions.NextOrderedPosition(true).name);
			}
			Assert.Equal(new[] { "Target0", "Target1", "Target2", null, null, "Target0", "Target1", "Target2", "Target0" }, names);

			var player = Create("Player", null, new Vector3(9f, 9f, 9f));
			positions.WarpToRandomPosition(player.transform, true);
			// Child i sits at x = i, so the player's x after the warp gives the index of the
			// chosen target.
			Transform chosen = set.transform.GetChild((int)player.transform.position.x);
			Assert.Equal(chosen.position, player.transform.position);
			Assert.Equal(chosen.rotation, player.transform.rotation);
		}

		[Fact]
		public void CollidersSwitchOnWhileMaskedCollidersAreInside() {
			var door = Create("Door");
			var doorCollider = door.AddComponent<Collider>();
			var manager = Create("Trigger").AddComponent<ColliderManager>();
			manager.collider = new[] { door };
			// Only layer 3 counts. Outside stays on the default layer and is ignored on both enter
			// and exit.
			manager.collisionLayer = 1 << 3;
			var first = Create("First").AddComponent<Collider>();
			var second = Create("Second").AddComponent<Collider>();
			first.gameObject.layer = second.gameObject.layer = 3;
			var outside = Create("Outside").AddComponent<Collider>();
			EngineLoop.Frame(0.1f);
			Assert.False(doorCollider.enabled);

			manager.gameObject.SendMessage("OnTriggerEnter", outside);
			Assert.False(doorCollider.enabled);
			manager.gameObject.SendMessage("OnTriggerEnter", first);
			manager.gameObject.SendMessage("OnTriggerEnter", second);
			Assert.True(doorCollider.enabled);
			// The door stays on while any masked collider is still inside, and turns off only when
			// the last one leaves.
			manager.gameObject.SendMessage("OnTriggerExit", first);
			manager.gameObject.SendMessage("OnTriggerExit", outside);
			Assert.True(doorCollider.enabled);
			manager.gameObject.SendMessage("OnTriggerExit", second);
			Assert.False(doorCollider.enabled);
		}

		[Fact]
		public void MarkersDrawColouredWireSpheres() {
			Create("Animation", null, new Vector3(1f, 0f, 0f)).AddComponent<AnimationPoint>();
			Create("Place", null, new Vector3(2f, 0f, 0f)).AddComponent<PlacePoint>();
			Create("Rotation", null, new Vector3(3f, 0f, 0f)).AddComponent<RotationPoint>();

			EngineLoop.DrawGizmos();

			// One sphere per marker in creation order, each with its own colour and a radius of
			// 0.25.
			Assert.Equal(new[] {
				(Color.blue, new Vector3(1f, 0f, 0f), 0.25f),
				(Color.red, new Vector3(2f, 0f, 0f), 0.25f),
				(Color.magenta, new Vector3(3f, 0f, 0f), 0.25f),
			}, Gizmos.drawnWireSpheres);
		}
	}
}
