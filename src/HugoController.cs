/*
 * Drives the player character of an endless lane runner. It turns buffered swipe input into lane
 * switches, jumps, ducks, slams and skateboard use. It moves the character forward at a driving
 * velocity that eases toward a target speed, and integrates its height against gravity while
 * sphere casts find the floor. Update runs input, then driving (which calls Advance to move the
 * lane points and score distance), then UpdateMotion, which ends in UpdatePositions writing every
 * transform; LateUpdate then capsule-casts for obstacles and routes hits by layer and tag to
 * damage, bounce, respawn or trigger handlers. The state field picks which branch of each step
 * runs, SetState drops buffered input on every change, and the animation helpers build clip names
 * from the current AnimationPrefix.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using BrivaRo.Metrics;
using UnityEngine;

/// <summary>
/// Other code reaches the live instance through
/// SingletonMonoBehaviour&lt;HugoController&gt;.Instance; HasRespawnPoint and the debug trigger in
/// Update also go through that instance rather than this.
/// </summary>
public class HugoController : SingletonMonoBehaviour<HugoController>
{
	/// <summary>
	/// Inspector data for one entry of m_TrickList: a sequence of swipe directions with the points
	/// and difficulty it carries.
	/// </summary>
	[Serializable]
	public class TrickDetails
	{
		public int[] m_Directions;

		public int m_Points;

		public int m_Difficulty;
	}

	/// <summary>
	/// UpdateMotion and UpdateDriving branch on this. Running, Boss and Tricks integrate jumps and
	/// floor contact. Running and Boss take jumps, ducks and board requests, while SkateboardStart
	/// only steers lanes before counting m_SkateboardCooldown down into Skateboard. Skateboard
	/// places the character on the pipe from tilt input; SkateboardEnd eases the tilt back and then
	/// returns to Running. Animation replays a height curve. Stopped and Animation zero the driving
	/// velocity, and Damaged leaves everything still because GameRunning is false there.
	/// </summary>
	public enum eState
	{
		Stopped,
		Running,
		SkateboardStart,
		Skateboard,
		SkateboardEnd,
		Tricks,
		Boss,
		Damaged,
		Animation,
	}

	/// <summary>
	/// Set by ObstacleHit from the obstacle's tag; any value other than None makes it record the
	/// hit and switch to the Damaged state.
	/// </summary>
	public enum eDamageState
	{
		None = 0,
		Generic = 1,
		Trample = 2,
		Splat = 3,
	}

	/// <summary>
	/// Off ignores every swipe in UpdateControllerInput. Invert swaps which lane a left or right
	/// swipe targets, and UpdateCollisionObstacle then turns the capsule offsets by
	/// m_HugoBossRotation.
	/// </summary>
	public enum eControlState
	{
		Off = 0,
		Normal = 1,
		Invert = 2,
	}

	/// <summary>
	/// StartBoost makes Advance multiply scaled distance by m_BoostStartDistanceMultiplier and
	/// drives speed through the start boost targets; RocketBoost holds speed at m_RocketBoostSpeed.
	/// Any value but None forces the Wingsuit prefix in SetBoostState.
	/// </summary>
	public enum eBoostState
	{
		None = 0,
		StartBoost = 1,
		RocketBoost = 2,
	}

	/// <summary>
	/// The name is prefixed to clip names in AnimationName, so Board with Cycle plays Board_Cycle.
	/// Setting AnimationPrefix also shows or hides the skateboard, starts or stops the trail and
	/// swaps the looping movement sound from this value.
	/// </summary>
	public enum eAnimationPrefix
	{
		Board = 0,
		Grind = 1,
		OnFoot = 2,
		RailOnFoot = 3,
		Sliding = 4,
		Wingsuit = 5,
		Outfits = 6,
		SpringBoots = 7,
		Magazine = 8
	}

	/// <summary>
	/// Called once by UpdateMotion when an Animation-state curve has run its full time, then
	/// cleared.
	/// </summary>
	public delegate void BasicCallback();

	/// <summary>
	/// How far, in unscaled distance, the runner may get past a respawn point before HasRespawnPoint
	/// stops offering it.
	/// </summary>
	public const float kMaxRespawnDistanceUnscaled = 200f;

	/// <summary>
	/// Start multiplies this by m_Mass to get m_GravityScale.
	/// </summary>
	public const float m_Gravity = 9.8f;

	/// <summary>
	/// Sideways step of one lane switch: UpdateController_LaneChange adds it to or subtracts it
	/// from the current lane's x to get the target lane.
	/// </summary>
	[Header("~ Lane Change ~")]
	public float m_LaneWidth = 3f;

	/// <summary>
	/// Peak yaw of a lane switch in degrees; Advance multiplies m_LaneChangeYRotationCurve by it
	/// and by the switch direction, −1 or 1, so left and right lean opposite ways.
	/// </summary>
	public float m_LaneChangeYRotationMax = 85f;

	/// <summary>
	/// Peak roll of a lane switch; Advance applies roll only to switches started on the ground
	/// while not rising.
	/// </summary>
	public float m_LaneChangeZRotationMax = 25f;

	/// <summary>
	/// Lane switch durations in seconds. SwitchLaneSpeed lerps from the Min value to the Max value
	/// by the velocity curve at the current NormalisedSpeed, so with these defaults a ground switch
	/// takes 0.3 s at minimum speed and 0.2 s at top speed. The Air pair is used when the switch
	/// started off the ground.
	/// </summary>
	public float m_SwitchLaneSpeedGroundMin = 0.3f;

	public float m_SwitchLaneSpeedGroundMax = 0.2f;

	public float m_SwitchLaneSpeedAirMin = 0.2f;

	public float m_SwitchLaneSpeedAirMax = 0.125f;

	public float m_MaxAdjacentLaneDistance = 4f;

	/// <summary>
	/// Sideways sphere cast used during a switch: it starts at the current lane plus the
	/// character's local offset plus m_LaneChangePosition, has this radius and reaches
	/// m_LaneChangeLength toward the target lane.
	/// </summary>
	public float m_LaneChangeRadius = 0.3f;

	public float m_LaneChangeLength = 3f;

	/// <summary>
	/// Gap kept between the character's x and a wall's hit point when a switch is stopped against
	/// it.
	/// </summary>
	public float m_LaneChangeSize = 0.35f;

	public Vector3 m_LaneChangePosition = new Vector3(0f, 0.75f, 0.5f);

	public float m_NearMissDistance = 1.6f;

	public float m_NearMissRadius = 0.3f;

	public int m_NearMissPoints = 100;

	[Header("~ Bonus ~")]
	public int m_SmashTheWitchBonus = 100;

	/// <summary>
	/// Upper bound applied by the CurrentScoreMultiplierRaw setter before the value is saved.
	/// </summary>
	public int m_maxScoreMultiplier = 30;

	/// <summary>
	/// Starting upward velocity of a normal jump. Each frame UpdateMotion adds velocity × dt to the
	/// height, lowers velocity by m_GravityScale × m_Drag × dt, then subtracts m_GravityScale × dt.
	/// A velocity equal to m_GravityScale therefore cancels gravity and is the resting value used
	/// all over this class.
	/// </summary>
	[Header("~ Jumping ~")]
	public float m_JumpForce = 46f;

	/// <summary>
	/// Smaller jump used by SetSwipeJumping, which a lane switch while grinding triggers.
	/// </summary>
	public float m_SwipeJumpForce = 30f;

	/// <summary>
	/// Velocity given when a swipe away from the wall ends a wall ride in the middle of a switch.
	/// </summary>
	public float m_WallRideSwipeJumpForce = 20f;

	/// <summary>
	/// Scales m_CoinJumpArc, which is evaluated at the fraction of the coin jump pickup's duration
	/// already spent.
	/// </summary>
	public float m_CoinJumpHeight = 22f;

	public float m_DoubleJumpForce = 50f;

	/// <summary>
	/// Jump velocity set by StartRunningStartDelay so the run begins with a hop.
	/// </summary>
	public float m_ThemeIntroJumpForce = 44f;

	/// <summary>
	/// A wingsuit sky coin jump lasts this many seconds and rises by m_SkyCoinsJumpHeight times
	/// m_SkyCoinsJumpArc above m_SkyCoins_Height.
	/// </summary>
	public float m_SkyCoinsJumpDuration = 2f;

	public float m_SkyCoinsJumpHeight = 2f;

	/// <summary>
	/// Start multiplies m_Gravity by this, so the defaults give m_GravityScale = 9.8 × 3.36 =
	/// 32.928.
	/// </summary>
	public float m_Mass = 3.36f;

	/// <summary>
	/// Multiplies gravity only in the decay of jump velocity, not in the constant pull, so values
	/// below 1 lengthen the rise.
	/// </summary>
	public float m_Drag = 0.9f;

	/// <summary>
	/// Sample rate for jump curves; m_JumpCurveSampleTimestep returns its reciprocal, 1/30 s at the
	/// default.
	/// </summary>
	[Range(1f, 60f)]
	public float m_JumpCurveSampleFPS = 30f;

	/// <summary>
	/// While airborne, the camera height stays put until the character is more than this above it
	/// and then follows at this distance; falling below the camera drops it at once.
	/// </summary>
	public float m_CameraPushHeight = 3.2f;

	/// <summary>
	/// Seconds after leaving the ground while descending during which SetJumping still accepts a
	/// jump.
	/// </summary>
	public float m_JumpGraceTime = 0.15f;

	/// <summary>
	/// Seconds a double jump holds jump velocity at m_GravityScale once it has fallen to that
	/// level, giving a hover at the peak.
	/// </summary>
	public float m_DoubleJumpHangTime = 0.15f;

	/// <summary>
	/// Height cap applied during double jumps while the tunnel camera view is active.
	/// </summary>
	public float m_TunnleHeight = 4f;

	/// <summary>
	/// Radius of the downward sphere cast in UpdateMotion that finds the floor.
	/// </summary>
	[Header("~ Collision ~")]
	public float m_WalkableSphereRadius = 0.28f;

	/// <summary>
	/// Capsule used by UpdateCollisionObstacle: the bottom point is m_CC_RootPos and the top is
	/// m_CC_StandPos, or m_CC_DuckPos while ducking, both turned by the character's rotation. It is
	/// swept m_CC_Distance forward with radius m_CC_Radius.
	/// </summary>
	[Header("~ CapsuleCast Collision ~")]
	public Vector3 m_CC_RootPos = new Vector3(0f, 0.3f, 0.15f);

	public Vector3 m_CC_StandPos = new Vector3(0f, 0.7f, 0.15f);

	public Vector3 m_CC_DuckPos = new Vector3(0f, 0.31f, 0.15f);

	public float m_CC_Radius = 0.28f;

	public float m_CC_Distance = 0.25f;

	/// <summary>
	/// Driving velocity after ResetVelocity; UpdateDriving then accelerates it toward
	/// m_CurrentVelocity, so with the defaults it takes (16 − 7) / 3 = 3 s to reach the minimum run
	/// speed.
	/// </summary>
	[Header("~ Speed ~")]
	public float m_StartVelocity = 7f;

	/// <summary>
	/// Range used by NormalisedSpeed for the 0 to 1 speed factor; the CurrentVelocity setter also
	/// caps skateboard speed at the maximum.
	/// </summary>
	public float m_MinVelocity = 16f;

	public float m_MaxVelocity = 30f;

	/// <summary>
	/// Per-second change of driving velocity toward m_CurrentVelocity when no boost is active.
	/// </summary>
	public float m_Acceleration = 3f;

	public float m_Deceleration = 16f;

	/// <summary>
	/// Per-second change toward m_RocketBoostSpeed during a rocket boost; CalculateSkyCoinDistances
	/// uses the same values to predict it.
	/// </summary>
	public float m_AccelerationBoost = 10f;

	public float m_DecelerationBoost = 16f;

	/// <summary>
	/// A value of zero or more replaces the driving velocity in every moving state; any negative
	/// value turns the override off.
	/// </summary>
	public float m_DebugVelocityOverride = -1f;

	public float m_RocketBoostSpeed = 30f;

	/// <summary>
	/// Each whole unit of scaled distance adds this much to the UI score in Advance.
	/// </summary>
	public int m_DistanceScoreMultiplier = 1;

	/// <summary>
	/// Multiplies grind distance before the rail combo in SubGrindComboScore.
	/// </summary>
	public int m_GrindDistanceBaseMultiplier = 2;

	/// <summary>
	/// Start boost speed profile: accelerate at m_BoostStartAcceleration to
	/// m_BoostStartPeakVelocity, then slow at m_BoostStartDeceleration to m_BoostStartBaseVelocity
	/// and cruise there.
	/// </summary>
	[Header("~ Boost Start ~")]
	public float m_BoostStartPeakVelocity = 60f;

	public float m_BoostStartAcceleration = 60f;

	public float m_BoostStartDeceleration = 8f;

	public float m_BoostStartBaseVelocity = 30f;

	/// <summary>
	/// While a start boost runs, Advance multiplies scaled distance by this through DistanceScale.
	/// </summary>
	public float m_BoostStartDistanceMultiplier = 4f;

	/// <summary>
	/// Seconds for the rise from the height at boost start to m_SkyCoins_Height along
	/// m_SkyCoins_Curve; CalculateSkyCoinDistances also treats it as the shortest boost intro.
	/// </summary>
	public float m_BoostIntroTime = 1f;

	public float m_SkyCoins_Height = 16f;

	/// <summary>
	/// Length of a duck in seconds; UpdateDucking queues the Cycle clip 0.05 s before it ends.
	/// </summary>
	[Header("~ Timers ~")]
	public float m_DuckingTime = 0.42f;

	public float m_SkateboardNotificationTime = 5f;

	/// <summary>
	/// Length of the obstacle-hit immunity window and the real-time delay before
	/// StartHugoRecovery's HideLaneItems runs.
	/// </summary>
	public float m_HideParticleFillScreenTime = 0.15f;

	/// <summary>
	/// Full manual time before outfit scaling; m_ManualTimeRecharge is the fraction of a second
	/// regained per second spent grinding on a rail.
	/// </summary>
	public float m_ManualTime = 0.5f;

	public float m_ManualTimeRecharge = 0.01f;

	/// <summary>
	/// Base Scylla chase length, scaled by outfit power in StartScyllaChase.
	/// </summary>
	public float m_ScyllaChaseTime = 0.5f;

	/// <summary>
	/// HideLaneItems clears lane items up to CurrentVelocity times this distance ahead.
	/// </summary>
	[Header("~ Save Me Recovery ~")]
	public float m_SkateboardRecoveryTime = 1.5f;

	[Tooltip("When recovery is triggered, set Hugo's Driving velocity to a factor of the target, Current velocity/")]
	public float m_SkateboardRecoverySpeedFactor = 0.25f;

	/// <summary>
	/// Pipe geometry for PipeCurve: tilt times m_PipeWidth gives x, m_Pipefloor times m_PipeHeight
	/// gives y, and m_PipefloorAngle times m_PipeAngle gives the roll in degrees.
	/// </summary>
	public float m_PipeHeight = 3.5f;

	public float m_PipeAngle = 80f;

	public float m_PipeWidth = 4f;

	/// <summary>
	/// Tilt limits: the full one while on a board, the smaller one while sliding without it.
	/// </summary>
	[Range(0f, 1f)]
	public float m_PipeTiltMax = 0.94f;

	[Range(0f, 1f)]
	public float m_PipeTiltSlideMax = 0.5f;

	/// <summary>
	/// Fraction of the gap to the input tilt closed each frame in the Skateboard state; it is
	/// applied per frame, not per second.
	/// </summary>
	public float m_PipeTiltSpeed = 0.05f;

	/// <summary>
	/// Degrees per second the sliding character spins about its up axis in the pipe.
	/// </summary>
	public float m_PipeRotationSpeed = 200f;

	public Vector3 m_TrailOffset = Vector3.zero;

	/// <summary>
	/// The root sits at the interpolated lane point with the lane orientation; m_HugoTransform
	/// carries the jump height and floor pitch as a local offset, and the collision, floor and
	/// teleport transforms are rewritten each frame by UpdatePositions.
	/// </summary>
	[Header("~ Transforms ~")]
	public Transform m_HugoTransformRoot;

	public Transform m_HugoTransform;

	public Transform m_HugoCollisionTransform;

	public Transform m_FloorTransform;

	public Transform m_HugoTransformTeleport;

	[Header("~ Character ~")]
	public Transform m_HugoAnimationTransform;

	public Transform m_HugoRigTransformRoot;

	public AnimationManager m_HugoAnimationManager;

	/// <summary>
	/// Filled from the collider by TrackSystemHelper.TryGetCutsceneType when a hit causes damage.
	/// </summary>
	eCollisionCutsceneType m_DamageCollisionCutsceneType = eCollisionCutsceneType.Car;

	[Header("~ Particle Systems ~")]
	public ParticleSystem m_SlamEffect;

	public ParticleSystem m_SkateboardEffect;

	public ParticleSystem m_GrindEffect;

	public ParticleSystem m_DoubleJumpParticleEmitter;

	public ParticleSystem m_SkyCoinsEmitter;

	public ParticleSystem m_SpeedEmitter;

	public ParticleSystem[] m_TeleportEmitterStart;

	public ParticleSystem[] m_TeleportEmitterEnd;

	[Header("~ Objects ~")]
	public GameObject m_Reverb;

	public Animation m_RootAnimation;

	public GameObject m_BobShadow;

	public GameObject m_CutsceneMysteryBox;

	public GameObject m_SkateboardRoot;

	public GameObject m_Skateboard;

	/// <summary>
	/// m_SlowCurve maps the remaining fraction of a slow-down to Time.timeScale.
	/// </summary>
	[Header("~ Curves ~")]
	public AnimationCurve m_SlowCurve;

	public AnimationCurve m_ThemeExitThemeCurve;

	public AnimationCurve m_ThemeExitBossCurve;

	public AnimationCurve m_SkyCoins_Curve;

	public AnimationCurve m_CoinJumpArc;

	public AnimationCurve m_CoinJumpCameraArc;

	public AnimationCurve m_SkyCoinsJumpArc;

	/// <summary>
	/// Lane switch shape: the position curve maps linear switch progress to the lerp factor between
	/// lanes, and the rotation curves map that factor to lean.
	/// </summary>
	public AnimationCurve m_LaneChangePositionCurve;

	public AnimationCurve m_LaneChangeYRotationCurve;

	public AnimationCurve m_LaneChangeZRotationCurve;

	/// <summary>
	/// Maps NormalisedSpeed to the blend between the slow and fast lane switch durations.
	/// </summary>
	public AnimationCurve m_SwitchLaneVelocityCurve;

	/// <summary>
	/// Target speed the driving velocity eases toward; writes should go through the CurrentVelocity
	/// property, which applies the debug and skateboard rules.
	/// </summary>
	[SerializeField]
	private float m_CurrentVelocity;

	/// <summary>
	/// Inspector switches: Update resets each one in the frame it sees it set and fires a start
	/// boost pickup or a skateboard recovery.
	/// </summary>
	public bool m_DebugTriggerBoostStart;

	[Header("~ Skateboard Mode ~")]
	public bool m_DebugTriggerSkateboardRecovery;

	public AnimationCurve m_Pipefloor;

	public AnimationCurve m_PipefloorAngle;

	[Header("~ Sounds OnFoot ~")]
	public AudioPoolClip m_AudioJump;

	public AudioPoolClip m_AudioLand;

	public AudioPoolClip m_AudioSlam;

	public AudioPoolClip m_AudioDuck;

	public AudioPoolClip m_AudioDoubleJump;

	public AudioPoolClip m_AudioLaneSwap;

	public AudioPoolClip m_AudioRonaldoLand;

	public AudioPoolClip m_AudioRonaldoDuck;

	[Header("~ Sounds Skateboard ~")]
	public AudioPoolClip m_AudioSkateboardChange;

	public AudioPoolClip m_AudioSkateboardMove;

	public AudioPoolClip m_AudioSkateboardJump;

	public AudioPoolClip m_AudioSkateboardLand;

	public AudioPoolClip m_AudioSkateboardDuck;

	public AudioPoolClip m_AudioSkateboardSlam;

	public AudioPoolClip m_AudioSkateboardDoubleJump;

	public AudioPoolClip m_AudioSkateboardLaneSwap;

	[Header("~ Sounds Rail ~")]
	public AudioPoolClip m_AudioSkateboardLandRail;

	public AudioPoolClip m_AudioSkateboardGrind;

	public AudioPoolClip m_AudioSkateboardGrindLaneSwap;

	public AudioPoolClip m_AudioSkateboardGrindSlam;

	[Header("~ Sounds WingSuit ~")]
	public AudioPoolClip m_AudioWingSuitJump;

	[Header("~ Sounds All ~")]
	public AudioPoolClip m_AudioLaneBounce;

	public AudioPoolRandomClip m_AudioHit;

	[Header("~ Sounds Misc ~")]
	public AudioPoolClip m_AudioScoreIncrement;

	public AudioPoolClip m_AudioMultiplierIncrement;

	public AudioPoolClip m_AudioTeleport;

	[Header("~ Sounds GAmeOver ~")]
	public AudioPoolClip m_AudioGamOver_Caught;

	public AudioPoolClip m_AudioGamOver_Obstacle;

	public AudioPoolClip m_AudioGamOver_Vehicle;

	[Header("~ Tricks ~")]
	public TrickDetails[] m_TrickList;

	private GameController m_GameController;

	private eControlState m_ControlState = eControlState.Normal;

	/// <summary>
	/// Pending lane switch: −1 left, 1 right, 0 none. Input and knocker triggers set it;
	/// UpdateController_LaneChange consumes it.
	/// </summary>
	private int m_BufferedLaneSwitch;

	/// <summary>
	/// Sign of the switch in progress; it mirrors lean angles and tells ForceEarlyLaneSwitch
	/// whether a forced switch reverses the current one.
	/// </summary>
	private int m_CurrentLaneChangeDirection;

	/// <summary>
	/// Jump request kept across frames while descending, so a jump pressed just before landing
	/// still fires on touchdown.
	/// </summary>
	private bool m_BufferedJumping;

	private bool m_BufferedDucking;

	private bool m_BufferedSkateboard;

	private float m_StartBoost_TargetVelocity;

	private float m_StartBoost_CurrentAcceleration;

	private float m_StartBoost_CurrentDeceleration;

	/// <summary>
	/// m_Distance is the scoring distance, scaled by DistanceScale; m_DistanceUnscaled is the
	/// distance actually travelled and is what respawn and boost planning use.
	/// </summary>
	private float m_Distance;

	private float m_DistanceUnscaled;

	/// <summary>
	/// Whole-number scaled distance already turned into score by Advance.
	/// </summary>
	private float m_OldDistance;

	/// <summary>
	/// Seconds left in the current lane switch: it starts at SwitchLaneSpeed and counts down to 0,
	/// or counts back up while the switch is being cancelled.
	/// </summary>
	private float m_LaneSwitchingProgress;

	/// <summary>
	/// When set, Advance lerps from this point instead of the current lane, so a forced switch
	/// starts from where the character already is.
	/// </summary>
	private Vector3? m_LanePositionOverride;

	/// <summary>
	/// Lane the switch heads to; m_CurrentLanePosition is the lane it left, and Advance moves both
	/// forward together.
	/// </summary>
	private Vector3 m_NextLanePosition;

	private Vector3 m_CurrentLanePosition;

	/// <summary>
	/// Point between the two lanes written each frame by Advance; UpdatePositions places the root
	/// transform here.
	/// </summary>
	private Vector3 m_InterpolatedLanePosition;

	private Quaternion m_InterpolatedLaneOrientation;

	/// <summary>
	/// Lean applied to the animation transform during a switch, eased back to identity afterwards.
	/// </summary>
	private Quaternion m_HugoLaneSwitchOrientation;

	private bool m_LaneChanging;

	private eState m_State = eState.Stopped;

	private eDamageState m_DamageState = eDamageState.None;

	/// <summary>
	/// Collider of the last hit that caused damage, exposed through DamageCollider.
	/// </summary>
	private Collider m_DamageCollider;

	private bool m_DuckingState;

	private bool m_SlammingState;

	private bool m_SkateboardState;

	private bool m_WallGrindState;

	private eBoostState m_BoostState;

	private bool m_ShockedState;

	private bool m_CoinJumpState;

	private bool m_SkyCoinJumpState;

	private bool m_GrindState;

	private bool m_GrindingState;

	private bool m_GrindManualState;

	private bool m_WallGrindSwap;

	private float m_DrivingVelocity;

	private float m_DuckingTimer;

	private bool m_DuckingEnd;

	private float m_JumpVelocity;

	private float m_CoinJumpStartY;

	private float m_SkyCoinJumpTimer;

	private float m_DoubleJumpTimer;

	private float m_RespawnDistanceUnscaled;

	private float m_RespawnDistanceScaled;

	private Vector3 m_RespawnPoint;

	/// <summary>
	/// Height from the previous UpdatePositions; UpdateMotion compares it with the new height to
	/// tell when the character starts falling.
	/// </summary>
	private float m_YPos;

	private RaycastHit m_RaycastHit;

	/// <summary>
	/// Buffer reused in turn by the floor sphere cast, the obstacle capsule cast and the range
	/// activator within a frame.
	/// </summary>
	private RaycastHit[] m_RaycastHitList;

	private Collider[] m_ColliderHitList1;

	private Collider[] m_ColliderHitList2;

	private Vector3 m_RaycastOffset0;

	private Vector3 m_RaycastOffset1;

	private Vector3 m_RaycastOffset2;

	private Vector3 m_LaneSwipeDirection;

	private Vector3 m_HugoPos;

	private Quaternion m_HugoRot;

	/// <summary>
	/// Floor pitch blend: UpdateMotion lerps from Old to New as Time falls from 1 to 0 at four
	/// units per second, so a change of slope settles in 0.25 s.
	/// </summary>
	private float m_HugoRotDestinationOld;

	private float m_HugoRotDestinationNew;

	private float m_HugoRotDestinationTime;

	private Vector3 m_FloorPosition;

	private Vector3 m_TeleportPosition;

	/// <summary>
	/// Height the floor transform and camera follow; it trails the character's height by the rules
	/// at the end of UpdateMotion.
	/// </summary>
	private float m_CameraHeight;

	/// <summary>
	/// Current pipe tilt within the active limit; m_TiltPos is the tilt SkateboardEnd eases back
	/// from.
	/// </summary>
	private float m_Tilt;

	private float m_TiltPos;

	/// <summary>
	/// Looping movement sound and its pool clip, set by MovementAudioChange and null when none
	/// plays.
	/// </summary>
	private AudioSource m_MovementAudio;

	private AudioPoolClip m_MovementAudioPoolClip;

	/// <summary>
	/// Set by a knocker trigger; blocks swipe lane input until ClearLaneChange ends the forced
	/// switch.
	/// </summary>
	private bool m_KnockerActive;

	/// <summary>
	/// Tunnel and duck camera views; while either is on in Running or Boss, SetCameraState stores
	/// requested camera names in m_CameraName instead of applying them.
	/// </summary>
	private bool m_TunnelView;

	private bool m_DuckView;

	/// <summary>
	/// Countdown used by SkateboardStart, in seconds, and by SkateboardEnd, where it falls faster
	/// at higher speed and also drives the tilt ease.
	/// </summary>
	private float m_SkateboardCooldown;

	/// <summary>
	/// Real-time seconds left in a slow-motion effect and its reciprocal at the start, so remaining
	/// × delta runs from 1 down to 0.
	/// </summary>
	private float m_SlowDownTime;

	private float m_SlowDownDelta;

	private float m_tFloorOffset;

	private PickupManager.PickupHandler m_SkateboardPickupHandler;

	private Quaternion m_tHugoRotation;

	private float m_PipeRotation;

	/// <summary>
	/// Gravity per second, m_Gravity × m_Mass, set in Start; it doubles as the resting jump
	/// velocity.
	/// </summary>
	private float m_GravityScale;

	/// <summary>
	/// Curve, duration and completion callback of the Animation state, set by PlayAnimationCurve.
	/// </summary>
	private AnimationCurve m_CurrentAnimationCurve;

	private float m_CurrentAnimationTime;

	private BasicCallback m_CurrentAnimationCallback;

	private float m_AnimationTime;

	private float m_AnimationPosOffset;

	/// <summary>
	/// While set during a coin jump, the camera height is held at the jump's start height.
	/// </summary>
	private bool m_CameraDrag;

	/// <summary>
	/// Toggled when a switch is reversed; while set, the switch timer counts back up and
	/// CompleteLaneSwitch keeps the starting lane.
	/// </summary>
	private bool m_CancelLaneChange;

	/// <summary>
	/// Colliders touched by the previous frame's obstacle cast, so CheckCollisions fires
	/// OnTriggerEnterInternal only on a new contact; m_NewCollider collects this frame's set.
	/// </summary>
	private List<int> m_LastCollider = new List<int>();

	private List<int> m_NewCollider = new List<int>();

	private int m_TrickIndex;

	private TrickDetails m_TrickDetails;

	private bool m_TrickInput;

	private bool m_TrickBonus;

	private int m_TrickBonusDirection;

	private float m_Boost_JumpTimer;

	private float m_Boost_StartHeight;

	private InputController m_InputController;

	/// <summary>
	/// Set by CheckCollisions when any hit is on layer 10; OnTriggerEnterInternal then ignores hits
	/// on layers 8 and 11 in that pass.
	/// </summary>
	private bool m_TrackCollision;

	private bool m_IsChangingLanesLeft;

	private eAnimationPrefix m_AnimationPrefix = eAnimationPrefix.OnFoot;

	/// <summary>
	/// Set once the character is falling and cleared by a jump; it keeps buffered jumps alive and
	/// arms the jump grace timer.
	/// </summary>
	private bool m_Descending;

	/// <summary>
	/// Camera name deferred while the tunnel or duck view is active, applied when that view ends.
	/// </summary>
	private string m_CameraName = string.Empty;

	/// <summary>
	/// Roof hidden while inside a tunnel, found by name under the tunnel trigger's parent and shown
	/// again on exit or in EndGame.
	/// </summary>
	private Transform m_RoofTransform;

	/// <summary>
	/// Height of the wall collider being ridden; m_WallrightHeightOffset is added to it for the
	/// character's height.
	/// </summary>
	private float m_WallGrindHeight;

	[Header("~ Wall Ride ~")]
	public float m_WallrightHeightOffset = -0.65f;

	/// <summary>
	/// Distance counter that calls OutfitPowerManager.DistancePower each time it passes 100,
	/// keeping the remainder.
	/// </summary>
	private float m_Power_Distance;

	private bool m_scoreMultiplierPickupActive;

	private float m_BoostStartVelocity = 10f;

	private ParticleSystem m_TrailEmitter;

	/// <summary>
	/// Accumulates driving distance, not seconds, covered while off the ground.
	/// </summary>
	private float m_AirTime;

	private int m_NearMisses;

	/// <summary>
	/// Grind distance on the current rail, reset to 1 at each new rail; m_OLDGrindDistance marks
	/// the last whole unit that played the score tick.
	/// </summary>
	private float m_GrindDistance;

	private float m_OLDGrindDistance;

	private float m_GrindTime;

	/// <summary>
	/// Rail combo count and the id of the last rail; a different rail id adds one to the combo.
	/// </summary>
	private int m_GrindRailCombo;

	private string m_GrindRailID = string.Empty;

	/// <summary>
	/// Manual time left in seconds; it drains in Update while in manual and refills slowly while
	/// grinding.
	/// </summary>
	private float m_ManualTimer;

	/// <summary>
	/// True from boarding until a crash; if still true when the board ends normally, the perfect
	/// skateboard stat is counted.
	/// </summary>
	private bool m_PerfectSkateboard;

	/// <summary>
	/// While above zero, TriggerObstacle ignores hits. It only counts down while time runs, so the
	/// freeze in StartHugoRecovery does not use it up.
	/// </summary>
	private float m_RecoveryTime;

	/// <summary>
	/// Time left in which SetJumping still accepts a jump after leaving the ground while
	/// descending.
	/// </summary>
	private float m_JumpGraceTimer;

	/// <summary>
	/// Time left in a Scylla chase; reaching zero in Update ends it.
	/// </summary>
	private float m_ScyllaCooldownTimer;

	private Transform m_SkateboardRootTransform;

	private Transform m_SkateboardTransform;

	/// <summary>
	/// While a teleport effect runs, UpdateMotion leaves the shadow object's active state alone.
	/// </summary>
	private bool m_Teleporting;

	/// <summary>
	/// True until the tutorial end trigger; while set, Advance counts no distance and obstacle hits
	/// respawn instead of damaging.
	/// </summary>
	private bool m_TutorialState = true;

	private bool m_OnGround = true;

	private Collider m_DefaultTutorialRespawn;

	/// <summary>
	/// Half turn about the up axis applied to the collision casts when controls are inverted.
	/// </summary>
	private Quaternion m_HugoBossRotation = Quaternion.Euler(0f, 180f, 0f);

	/// <summary>
	/// Per-frame scratch values of UpdateMotion's floor probe, kept as fields.
	/// </summary>
	private float m_tDistance;

	private float m_tTf;

	private float m_tInputTilt;

	private bool m_tFloorHit;

	private float m_tRayLength;

	private int m_tFlags;

	private bool m_tLaneSwipeBounce;

	/// <summary>
	/// Follow camera name restored after boosts, tunnels and coin jumps; the skateboard speed power
	/// swaps it.
	/// </summary>
	private string m_CameraFollow = "Follow";

	/// <summary>
	/// Unscaled time at which Update calls HideLaneItems; float.MaxValue means not armed.
	/// </summary>
	private float m_HideItemsTime = float.MaxValue;

	private Vector3 m_IgnoreUpVector = new Vector3(1f, 0f, 1f);

	/// <summary>
	/// Collision transform position from the last FixedUpdate and character position from the last
	/// LateUpdate.
	/// </summary>
	private Vector3 m_OldCollisionTransform = Vector3.zero;

	private Vector3 m_OldHugoTransform = Vector3.zero;

	/// <summary>
	/// Whether the current switch began on the ground; it picks the ground or air switch duration
	/// and whether the roll lean applies.
	/// </summary>
	private bool m_groundSwipe = true;

	private bool m_DebugInvincible;

	private bool m_DebugTopSpeed;

	private bool m_DebugAdvance;

	/// <summary>
	/// Saved score multiplier, −1 until first read from user settings; m_sessionScoreBoost adds to
	/// it for this session. Both are stored as ObscuredInt.
	/// </summary>
	private ObscuredInt m_currentScoreMultiplier = -1;

	private ObscuredInt m_sessionScoreBoost = 0;

	public eAnimationPrefix AnimationPrefix
	{
		get
		{
			return m_AnimationPrefix;
		}
		// The first switch shows the board for Board, Grind and Outfits and marks only Board for
		// the trail; OnFoot is rewritten to SpringBoots while the double jump pickup is active.
		// The second switch reads the possibly rewritten value to start the board or grind
		// movement loop, or stop it. When m_SkateboardRoot is null both switches are skipped,
		// lActive stays false and the trail stops.
		set
		{
			m_AnimationPrefix = value;
			bool lActive = false;
			if (m_SkateboardRoot != null)
			{
				switch (AnimationPrefix)
				{
				case eAnimationPrefix.Board:
					lActive = true;
					m_SkateboardRoot.SetActive(true);
					break;
				case eAnimationPrefix.Grind:
				case eAnimationPrefix.Outfits:
					m_SkateboardRoot.SetActive(true);
					break;
				case eAnimationPrefix.Wingsuit:
				case eAnimationPrefix.Sliding:
				case eAnimationPrefix.RailOnFoot:
				case eAnimationPrefix.SpringBoots:
					m_SkateboardRoot.SetActive(false);
					break;
				case eAnimationPrefix.OnFoot:
					if (SingletonMonoBehaviour<PickupManager>.Instance.DoubleJump)
					{
						m_AnimationPrefix = eAnimationPrefix.SpringBoots;
					}
					m_SkateboardRoot.SetActive(false);
					break;
				}
				switch (AnimationPrefix)
				{
				case eAnimationPrefix.Board:
					MovementAudioChange(m_AudioSkateboardMove);
					break;
				case eAnimationPrefix.Grind:
					MovementAudioChange(m_AudioSkateboardGrind);
					break;
				case eAnimationPrefix.OnFoot:
				case eAnimationPrefix.Sliding:
				case eAnimationPrefix.RailOnFoot:
				case eAnimationPrefix.Wingsuit:
				case eAnimationPrefix.Outfits:
				case eAnimationPrefix.SpringBoots:
					MovementAudioStop();
					break;
				}
			}
			if (TrailEmitter != null)
			{
				if (lActive)
				{
					TrailEmitter.Play();
				}
				else
				{
					TrailEmitter.Stop();
				}
			}
		}
	}

	public float LaneSwitchingProgress
	{
		get
		{
			// Turns the seconds left into a 0 to 1 fraction done: with SwitchLaneSpeed 0.25 and
			// 0.1 s left, 1 − 0.1 / 0.25 = 0.6. SwitchLaneSpeed is read fresh, so a speed change
			// during the switch shifts the fraction.
			return 1f - 1f / SwitchLaneSpeed * m_LaneSwitchingProgress;
		}
	}

	public float LaneSwitchingProgressCurve
	{
		get
		{
			return m_LaneChangePositionCurve.Evaluate(LaneSwitchingProgress);
		}
	}

	public Vector3 PrimaryLanePosition
	{
		get
		{
			return m_NextLanePosition;
		}
	}

	public Vector3 InterpolatedLanePosition
	{
		get
		{
			return m_InterpolatedLanePosition;
		}
	}

	public Quaternion InterpolatedLaneOrientation
	{
		get
		{
			return m_InterpolatedLaneOrientation;
		}
	}

	public Vector3 FloorPosition
	{
		get
		{
			return m_FloorPosition;
		}
	}

	public float Distance
	{
		get
		{
			return m_Distance;
		}
	}

	public float DistanceUnscaled
	{
		get
		{
			return m_DistanceUnscaled;
		}
	}

	public float DistanceScale
	{
		get
		{
			return (m_BoostState == eBoostState.StartBoost) ? m_BoostStartDistanceMultiplier : 1f;
		}
	}

	public float SkyCoinJumpTimeScale
	{
		get
		{
			// Maps seconds onto the arc's own time axis: a last key at 1 with a 2 s duration gives
			// 0.5, so the arc ends when the timer reaches 2 s.
			return m_SkyCoinsJumpArc[m_SkyCoinsJumpArc.length - 1].time / m_SkyCoinsJumpDuration;
		}
	}

	public bool MaySwitchLane
	{
		get
		{
			// True in the same two states where UpdateControllerInput runs lane, jump, duck and
			// board handling.
			return m_State == eState.Running || m_State == eState.Boss;
		}
	}

	public eBoostState BoostState
	{
		get
		{
			return m_BoostState;
		}
	}

	public bool IsTutorialState
	{
		get
		{
			return m_TutorialState;
		}
	}

	public bool UsingSkateboard
	{
		get
		{
			return m_SkateboardState;
		}
	}

	private bool IsDucking
	{
		get
		{
			return m_DuckingState;
		}
		set
		{
			m_DuckingState = value;
		}
	}

	public int SuperMysteryBoxesCollected { get; set; }

	public int MysteryBoxesCollected { get; set; }

	public int GiftBoxesCollected { get; set; }

	public float ManualTime
	{
		get
		{
			// Base manual time scaled by the outfit's manual power.
			return m_ManualTime * SingletonMonoBehaviour<OutfitPowerManager>.Instance.ManualPower();
		}
	}

	public float ManualTimeNormalised
	{
		get
		{
			// Manual timer as a fraction of ManualTime: 1 when full, 0 when empty.
			return 1f / ManualTime * m_ManualTimer;
		}
	}

	public Collider DamageCollider
	{
		get
		{
			return m_DamageCollider;
		}
	}

	public ParticleSystem TrailEmitter
	{
		get
		{
			return m_TrailEmitter;
		}
		set
		{
			m_TrailEmitter = value;
			// Assigning an emitter stops it; the AnimationPrefix setter starts it again only for
			// the Board prefix.
			if (m_TrailEmitter != null)
			{
				m_TrailEmitter.Stop();
			}
			else
			{
				m_TrailEmitter = null;
			}
		}
	}

	public float CurrentVelocity
	{
		get
		{
			return m_CurrentVelocity;
		}
		set
		{
			// Debug top speed pins the value at m_MaxVelocity. On a skateboard the speed boost
			// power is added and the sum clamped to 0..m_MaxVelocity, so 28 + 5 with a 30 maximum
			// gives 30.
			if (m_DebugTopSpeed)
			{
				m_CurrentVelocity = m_MaxVelocity;
			}
			else
			{
				m_CurrentVelocity = value;
				if (m_SkateboardState)
				{
					m_CurrentVelocity = Mathf.Clamp(m_CurrentVelocity + SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerValue(eSkateboardPower.SpeedBoost), 0f, m_MaxVelocity);
				}
			}
		}
	}

	public float OverrideVelocity
	{
		get
		{
			return m_StartBoost_TargetVelocity;
		}
	}

	public float DrivingVelocity
	{
		get
		{
			return m_DrivingVelocity;
		}
	}

	public float DrivingVelocityDelta
	{
		get
		{
			// Distance to move this frame, zero while the debug advance flag is set.
			return (!m_DebugAdvance) ? (m_DrivingVelocity * Time.deltaTime) : 0f;
		}
	}

	public float NormalisedSpeed
	{
		get
		{
			// Where the target speed sits between min and max, clamped to 0..1: with 16, 30 and 23
			// it gives 1 − 7/14 = 0.5.
			return Mathf.Clamp01(1f - (m_MaxVelocity - m_CurrentVelocity) / (m_MaxVelocity - m_MinVelocity));
		}
	}

	public float SwitchLaneSpeed
	{
		get
		{
			// Duration of a lane switch in seconds, from the ground or air pair chosen by
			// m_groundSwipe and blended by speed.
			if (m_groundSwipe)
			{
				return Mathf.Lerp(m_SwitchLaneSpeedGroundMin, m_SwitchLaneSpeedGroundMax, m_SwitchLaneVelocityCurve.Evaluate(NormalisedSpeed));
			}
			return Mathf.Lerp(m_SwitchLaneSpeedAirMin, m_SwitchLaneSpeedAirMax, m_SwitchLaneVelocityCurve.Evaluate(NormalisedSpeed));
		}
	}

	public int NearMisses
	{
		get
		{
			return m_NearMisses;
		}
	}

	public int AirTime
	{
		get
		{
			return (int)m_AirTime;
		}
	}

	public int GrindTime
	{
		get
		{
			return (int)m_GrindTime;
		}
	}

	public int SubGrindComboScore
	{
		get
		{
			// Grind distance times the base multiplier, truncated, then times the rail combo: 12.7
			// × 2 = 25.4 becomes 25, and combo 3 gives 75.
			return (int)(m_GrindDistance * m_GrindDistanceBaseMultiplier) * m_GrindRailCombo;
		}
	}

	public int GrindComboSessionMax { get; set; }

	public bool ScyllaChase
	{
		get
		{
			// On foot while running, or always in the Boss state.
			if (m_State == eState.Running)
			{
				return AnimationPrefix == eAnimationPrefix.OnFoot;
			}
			return m_State == eState.Boss;
		}
	}

	public PickupManager.PickupHandler SkateboardPickupHandler
	{
		get
		{
			return m_SkateboardPickupHandler;
		}
	}

	public float SlowDownTime
	{
		get
		{
			return m_SlowDownTime;
		}
		set
		{
			// Stores the reciprocal too, so Update can feed the remaining fraction into
			// m_SlowCurve.
			m_SlowDownTime = value;
			m_SlowDownDelta = 1f / m_SlowDownTime;
		}
	}

	public float m_JumpCurveSampleTimestep
	{
		get
		{
			return 1f / m_JumpCurveSampleFPS;
		}
	}

	public eControlState ControlState
	{
		get
		{
			return m_ControlState;
		}
		set
		{
			m_ControlState = value;
		}
	}

	public eState HugoState
	{
		get
		{
			return m_State;
		}
	}

	public bool GameRunning
	{
		get
		{
			// True only in the endless game mode and when neither stopped nor damaged; most
			// per-frame work in Update, LateUpdate and FixedUpdate is skipped otherwise.
			return m_GameController.state == GameController.State.Endless && m_State != eState.Stopped && m_State != eState.Damaged;
		}
	}

	public bool SessionScoreBoostActive
	{
		get
		{
			return m_sessionScoreBoost > 0;
		}
	}

	public int CurrentScoreMultiplier
	{
		get
		{
			// Loads the saved multiplier on first use, defaulting to 1 when the setting is absent,
			// then adds the session boost and doubles while the score multiplier pickup is on:
			// saved 3, boost 2 and pickup on give 10.
			if (m_currentScoreMultiplier == -1)
			{
				int setting;
				if (!SingletonMonoBehaviour<User>.Instance.GetSetting("ScoreMultiplier", out setting))
				{
					m_currentScoreMultiplier = 1;
				}
				else
				{
					m_currentScoreMultiplier = setting;
				}
			}
			int lPickupMultiplier = (!m_scoreMultiplierPickupActive) ? 1 : 2;
			return (m_currentScoreMultiplier + m_sessionScoreBoost) * lPickupMultiplier;
		}
	}

	public int CurrentScoreMultiplierRaw
	{
		get
		{
			if (m_currentScoreMultiplier != -1)
			{
				return m_currentScoreMultiplier;
			}
			int setting;
			if (!SingletonMonoBehaviour<User>.Instance.GetSetting("ScoreMultiplier", out setting))
			{
				m_currentScoreMultiplier = 1;
			}
			else
			{
				m_currentScoreMultiplier = setting;
			}
			return m_currentScoreMultiplier;
		}
		set
		{
			// Compares before clamping, so a value above the maximum still writes when it differs
			// from the stored one. The clamped value is saved to user settings, and the HUD label
			// shows the effective multiplier with the session and pickup terms.
			if (value != m_currentScoreMultiplier)
			{
				value = Mathf.Min(value, m_maxScoreMultiplier);
				SingletonMonoBehaviour<User>.Instance.SetSetting("ScoreMultiplier", value);
				m_currentScoreMultiplier = value;
				UILabel label = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel ScoreMultiplier");
				int lPickupMultiplier = (!m_scoreMultiplierPickupActive) ? 1 : 2;
				label.text = "x" + ((m_currentScoreMultiplier + m_sessionScoreBoost) * lPickupMultiplier);
			}
		}
	}

	public Transform SkateboardRootTransform
	{
		get
		{
			return m_SkateboardRootTransform;
		}
	}

	public GameObject SkateboardRoot
	{
		get
		{
			return m_SkateboardRoot;
		}
		set
		{
			// Also caches the transform whose roll Update reads when setting the movement sound's
			// volume.
			m_SkateboardRoot = value;
			m_SkateboardRootTransform = m_SkateboardRoot.GetComponent<Transform>();
		}
	}

	public Transform SkateboardTransform
	{
		get
		{
			return m_SkateboardTransform;
		}
	}

	public GameObject Skateboard
	{
		get
		{
			return m_Skateboard;
		}
		set
		{
			m_Skateboard = value;
			m_SkateboardTransform = m_Skateboard.GetComponent<Transform>();
		}
	}

	/// <summary>
	/// Adds to the session boost that CurrentScoreMultiplier adds on top of the saved value; the
	/// HUD label is not refreshed here.
	/// </summary>
	public void IncrementSessionScoreMultiplier(int inc)
	{
		m_sessionScoreBoost += inc;
	}

	public void ResetSessionScoreMultiplier()
	{
		m_sessionScoreBoost = 0;
	}

	public Collider DefaultTutorialCollider
	{
		get
		{
			return m_DefaultTutorialRespawn;
		}
		set
		{
			// A null value is logged and ignored, keeping the previous collider.
			if (value == null)
			{
				Debug.LogError("Unable to set default tutorial collider as null.");
				return;
			}
			m_DefaultTutorialRespawn = value;
		}
	}

	public static HugoController GetInstanceOrPrefab()
	{
		return SingletonMonoBehaviour<HugoController>.Instance;
	}

	/// <summary>
	/// Caches the input and game controllers, hides particles and the reverb object, and requests
	/// letter and mission data from the server. m_GravityScale is only set here, so jumps and floor
	/// contact depend on Start having run.
	/// </summary>
	private void Start()
	{
		m_InputController = SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController;
		m_GameController = SingletonMonoBehaviour<GameController>.Instance;
		StartSkyCoinsParticles(false);
		SpeedParticles(false);
		m_Reverb.SetActive(false);
		SingletonMonoBehaviour<LetterPickupManager>.Instance.GetWordFromServer();
		SingletonMonoBehaviour<MissionManager>.Instance.GetFromServer();
		m_GravityScale = m_Gravity * m_Mass;
	}

	/// <summary>
	/// Drops the tunnel and duck views and returns to the follow camera without a transition.
	/// </summary>
	public void ResetCamera()
	{
		m_TunnelView = false;
		m_DuckView = false;
		SetCameraState(m_CameraFollow, false);
	}

	public void ResetDistance()
	{
		m_Distance = 0f;
		m_DistanceUnscaled = 0f;
		m_OldDistance = 0f;
		m_Power_Distance = 0f;
	}

	/// <summary>
	/// The target speed starts at the minimum and the driving speed at m_StartVelocity; the debug
	/// top speed flag sets both to the maximum.
	/// </summary>
	public void ResetVelocity()
	{
		m_CurrentVelocity = m_MinVelocity;
		m_DrivingVelocity = m_StartVelocity;
		if (m_DebugTopSpeed)
		{
			m_CurrentVelocity = m_MaxVelocity;
			m_DrivingVelocity = m_MaxVelocity;
		}
	}

	/// <summary>
	/// Resets per-run stats, speed, distance and control inversion; the score multiplier pickup is
	/// cleared but the saved multiplier is kept.
	/// </summary>
	public void NewGame()
	{
		m_scoreMultiplierPickupActive = false;
		m_NearMisses = 0;
		m_AirTime = 0f;
		m_GrindTime = 0f;
		GrindComboSessionMax = 0;
		MysteryBoxesCollected = 0;
		SuperMysteryBoxesCollected = 0;
		GiftBoxesCollected = 0;
		ResetVelocity();
		ResetDistance();
		m_ControlState = eControlState.Normal;
		m_ShockedState = false;
	}

	/// <summary>
	/// Stops the run and places both lanes and the interpolated point at lPosition; UpdateMotion in
	/// the Stopped state only runs the camera step and UpdatePositions, so the transforms are
	/// written at once.
	/// </summary>
	public void SetPositionAndOrientation(Vector3 lPosition)
	{
		SetState(eState.Stopped);
		m_InterpolatedLanePosition = (m_NextLanePosition = (m_CurrentLanePosition = lPosition));
		SetInitialPositionAndRotation(m_CurrentLanePosition, Quaternion.identity);
		UpdateMotion();
		SingletonMonoBehaviour<FollowManager>.Instance.ResetMovement();
	}

	/// <summary>
	/// Puts every transform at the given pose, clears any lane switch and sets jump velocity to the
	/// resting value with the character on the ground, so the next UpdateMotion starts level.
	/// </summary>
	public void SetInitialPositionAndRotation(Vector3 lPosition, Quaternion lRotation)
	{
		m_HugoPos = Vector3.zero;
		m_HugoTransformRoot.position = lPosition;
		m_HugoTransformRoot.rotation = lRotation;
		m_HugoCollisionTransform.position = lPosition;
		m_HugoCollisionTransform.rotation = lRotation;
		m_FloorTransform.position = lPosition;
		m_FloorTransform.rotation = lRotation;
		m_FloorTransform.gameObject.SetActive(true);
		m_HugoAnimationTransform.localRotation = Quaternion.identity;
		m_HugoTransform.localPosition = Vector3.zero;
		m_HugoTransform.localRotation = Quaternion.identity;
		m_CameraHeight = 0f;
		m_FloorPosition = lPosition;
		m_OldCollisionTransform = lPosition;
		m_OldHugoTransform = lPosition;
		ClearLaneChange();
		m_HugoLaneSwitchOrientation = Quaternion.identity;
		m_JumpVelocity = m_GravityScale;
		m_OnGround = true;
		m_BobShadow.SetActive(m_OnGround);
		m_TeleportPosition = Vector3.zero;
		m_GrindState = false;
		m_SlammingState = false;
	}

	public void HugoShadow(bool lUse)
	{
	}

	/// <summary>
	/// Resumes after a save: driving speed restarts at a fraction of the target, so 20 × 0.25 gives
	/// 5; the character returns to the on-foot Cycle at its current root pose, and the camera, HUD
	/// and pickups come back on.
	/// </summary>
	public void SaveMeResumeGame()
	{
		m_DrivingVelocity = m_CurrentVelocity * m_SkateboardRecoverySpeedFactor;
		ResetCamera();
		m_HugoAnimationManager.Stop();
		AnimationPrefix = eAnimationPrefix.OnFoot;
		PlayAnimationInstant("Cycle");
		m_SkateboardEffect.Stop();
		UISingletonScreen<HUDEndlessPage>.Instance.ShowMenu();
		SetInitialPositionAndRotation(m_HugoTransformRoot.position, m_HugoTransformRoot.rotation);
		SingletonMonoBehaviour<CameraController>.Instance.mainCamera.gameObject.SetActive(true);
		SetState(eState.Running);
		SingletonMonoBehaviour<PickupManager>.Instance.PausePickups(false);
		SingletonMonoBehaviour<CharacterManager>.Instance.ResetFace();
	}

	/// <summary>
	/// Debug switches fire first. While time is frozen by a recovery only UpdateMotion runs, so the
	/// view stays current; otherwise input is read before driving and motion so buffered actions
	/// act this frame. The slow-down counts unscaled time so it still ends while timeScale is low.
	/// </summary>
	private void Update()
	{
		if (m_DebugTriggerBoostStart)
		{
			m_DebugTriggerBoostStart = false;
			SingletonMonoBehaviour<PickupManager>.Instance.OnPickup(null, "Pickup_BoostStart");
		}
		if (m_DebugTriggerSkateboardRecovery)
		{
			m_DebugTriggerSkateboardRecovery = false;
			SingletonMonoBehaviour<HugoController>.Instance.StartHugoRecovery();
		}
		if (GameRunning)
		{
			// Unscaled time is used because StartHugoRecovery sets timeScale to zero while this
			// delay runs.
			if (Time.unscaledTime > m_HideItemsTime)
			{
				HideLaneItems();
				m_HideItemsTime = float.MaxValue;
			}
			if (Time.timeScale <= 0f)
			{
				UpdateMotion();
			}
			else
			{
				UpdateControllerInput();
				UpdateDriving();
				UpdateMotion();
				// Manual drains in scaled time; running out ends the grind combo as a success.
				if (m_GrindManualState)
				{
					m_ManualTimer -= Time.deltaTime;
					UISingletonScreen<HUDEndlessPage>.Instance.GrindManualProgress(ManualTimeNormalised);
					if (m_ManualTimer < 0f)
					{
						GrindStateEnd(false);
					}
				}
				if (m_JumpGraceTimer > 0f)
				{
					m_JumpGraceTimer -= Time.deltaTime;
					if (m_JumpGraceTimer < 0f)
					{
						m_JumpGraceTimer = 0f;
					}
				}
				if (m_RecoveryTime > 0f)
				{
					m_RecoveryTime -= Time.deltaTime;
					if (m_RecoveryTime < 0f)
					{
						m_RecoveryTime = 0f;
					}
				}
				// A 1 s slow-down with delta 1 feeds 0.5 into m_SlowCurve halfway through; on
				// reaching zero timeScale returns to 1.
				if (m_SlowDownTime > 0f)
				{
					m_SlowDownTime -= Time.unscaledDeltaTime;
					if (m_SlowDownTime < 0f)
					{
						m_SlowDownTime = 0f;
						Time.timeScale = 1f;
					}
					else
					{
						Time.timeScale = m_SlowCurve.Evaluate(m_SlowDownTime * m_SlowDownDelta);
					}
				}
				if (m_ScyllaCooldownTimer > 0f)
				{
					m_ScyllaCooldownTimer -= Time.deltaTime;
					if (m_ScyllaCooldownTimer < 0f)
					{
						StopScyllaChase();
					}
				}
			}
			// The board sound plays only while grounded with the board rolled within 10 degrees of
			// level, the grind sound only while rolled between 170 and 190 degrees. Volume follows
			// timeScale, so it fades in slow motion.
			if (m_MovementAudio != null)
			{
				switch (AnimationPrefix)
				{
				case eAnimationPrefix.Board:
					if (m_OnGround && (m_SkateboardRootTransform.rotation.eulerAngles.z < 10f || m_SkateboardRootTransform.rotation.eulerAngles.z > 350f))
					{
						m_MovementAudio.volume = m_MovementAudioPoolClip.m_Volume * Time.timeScale;
					}
					else
					{
						m_MovementAudio.volume = 0f;
					}
					break;
				case eAnimationPrefix.Grind:
					if (m_OnGround && m_SkateboardRootTransform.rotation.eulerAngles.z < 190f && m_SkateboardRootTransform.rotation.eulerAngles.z > 170f)
					{
						m_MovementAudio.volume = m_MovementAudioPoolClip.m_Volume * Time.timeScale;
					}
					else
					{
						m_MovementAudio.volume = 0f;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Runs after Update has written the transforms, so the obstacle casts use this frame's
	/// position.
	/// </summary>
	private void LateUpdate()
	{
		if (Time.timeScale > 0f && GameRunning)
		{
			UpdateCollisionObstacle();
			UpdateCollisionRangeActivator();
			m_OldHugoTransform = m_HugoTransform.position;
		}
	}

	/// <summary>
	/// Records the collision transform at each physics step; UpdateMotion lengthens its floor ray
	/// by the vertical movement since then.
	/// </summary>
	private void FixedUpdate()
	{
		if (Time.timeScale > 0f && GameRunning)
		{
			m_OldCollisionTransform = m_HugoCollisionTransform.position;
		}
	}

	/// <summary>
	/// Swipes become buffered requests, which the state then consumes: Running and Boss process
	/// lane, jump, duck and double-tap board, SkateboardStart only steers lanes. Left and right are
	/// ignored while a knocker forces a switch.
	/// </summary>
	private void UpdateControllerInput()
	{
		if (GameRunning && m_ControlState != eControlState.Off && m_State != eState.SkateboardStart)
		{
			if (!m_KnockerActive)
			{
				if (m_InputController.WasActivated(InputController.State.Left))
				{
					if (m_ControlState == eControlState.Invert)
					{
						m_BufferedLaneSwitch = 1;
					}
					else
					{
						m_BufferedLaneSwitch = -1;
					}
				}
				else if (m_InputController.WasActivated(InputController.State.Right))
				{
					if (m_ControlState == eControlState.Invert)
					{
						m_BufferedLaneSwitch = -1;
					}
					else
					{
						m_BufferedLaneSwitch = 1;
					}
				}
			}
			if (m_InputController.WasActivated(InputController.State.Up))
			{
				m_BufferedJumping = true;
			}
			if (m_InputController.WasActivated(InputController.State.Down))
			{
				m_BufferedDucking = true;
			}
			if (m_InputController.WasActivated(InputController.State.DoubleTap))
			{
				m_BufferedSkateboard = true;
			}
		}
		switch (m_State)
		{
		case eState.Running:
		case eState.Boss:
			UpdateController_LaneChange();
			// A jump that fails is kept only while descending, so it retries each frame until
			// landing lets SetJumping succeed.
			if (m_BufferedJumping)
			{
				if (SetJumping())
				{
					m_BufferedJumping = false;
				}
				else if (!m_Descending)
				{
					m_BufferedJumping = false;
				}
			}
			if (m_BufferedDucking)
			{
				m_BufferedDucking = false;
				SetDucking();
			}
			if (m_BufferedSkateboard)
			{
				m_BufferedSkateboard = false;
				SetSkateboardCallback();
			}
			break;
		case eState.SkateboardStart:
			UpdateController_LaneChange();
			break;
		}
	}

	/// <summary>
	/// Starts a switch from m_BufferedLaneSwitch or advances the one in progress. The timer counts
	/// down from SwitchLaneSpeed; a swipe against the current direction either leaps off a ridden
	/// wall or toggles cancel, after which the timer counts back up and the character returns to
	/// the lane it left. While a wall is ridden the timer is held.
	/// </summary>
	private void UpdateController_LaneChange()
	{
		if (!m_LaneChanging)
		{
			if (m_BufferedLaneSwitch != 0)
			{
				m_LaneChanging = true;
				m_WallGrindSwap = false;
				m_CancelLaneChange = false;
				m_tLaneSwipeBounce = false;
				m_NextLanePosition = m_CurrentLanePosition;
				if (m_BufferedLaneSwitch < 0)
				{
					m_NextLanePosition.x -= m_LaneWidth;
					m_IsChangingLanesLeft = true;
					m_LaneSwipeDirection = Vector3.left;
				}
				else
				{
					m_NextLanePosition.x += m_LaneWidth;
					m_IsChangingLanesLeft = false;
					m_LaneSwipeDirection = Vector3.right;
				}
				// Switch clips and sounds play only when nothing else must finish: not shocked,
				// not mid-duck unless the duck clip is on, grounded or in the wingsuit, and with
				// only idle, glance, switch, duck or landing clips playing.
				if (!m_ShockedState && (!IsDucking || IsAnimationOfTypePlaying("Duck")) && (m_OnGround || AnimationPrefix == eAnimationPrefix.Wingsuit) && (!m_HugoAnimationManager.IsPlayingAnyAnim() || IsAnimationOfTypePlaying("Cycle") || IsAnimationOfTypePlaying("GlanceL") || IsAnimationOfTypePlaying("GlanceR") || IsAnimationOfTypePlaying("SwitchL") || IsAnimationOfTypePlaying("SwitchR") || IsAnimationOfTypePlaying("Duck") || IsAnimationPlaying("JumpDescending_Out")))
				{
					m_HugoAnimationManager.Stop();
					if (m_BufferedLaneSwitch < 0)
					{
						AnimationManager.AnimationGrouping lSwitchLeftGroup = m_HugoAnimationManager.FindAnimation(AnimationName("SwitchL"));
						if (lSwitchLeftGroup != null)
						{
							// Switch clips play faster at higher speed, from 1× at minimum to 2×
							// at top speed.
							lSwitchLeftGroup.SetAnimGroupSpeed(1f + NormalisedSpeed);
							PlayAnimationInstant("SwitchL");
						}
					}
					else
					{
						AnimationManager.AnimationGrouping lSwitchRightGroup = m_HugoAnimationManager.FindAnimation(AnimationName("SwitchR"));
						if (lSwitchRightGroup != null)
						{
							lSwitchRightGroup.SetAnimGroupSpeed(1f + NormalisedSpeed);
							PlayAnimationInstant("SwitchR");
						}
					}

					Debug.Log("Triggering sound: prefix: " + AnimationPrefix);

					switch (AnimationPrefix)
					{
					case eAnimationPrefix.OnFoot:
					case eAnimationPrefix.RailOnFoot:
						m_AudioLaneSwap.PlayClip();
						break;
					case eAnimationPrefix.Board:
						m_AudioSkateboardLaneSwap.PlayClip();
						break;
					case eAnimationPrefix.Grind:
						m_AudioSkateboardGrindLaneSwap.PlayClip();
						SetSwipeJumping();
						break;
					}
					PlayAnimationQueued("Cycle");
				}
				// m_groundSwipe is set before SwitchLaneSpeed is read so the duration comes from
				// the right pair, and the first frame's time is taken off at once: at 0.25 s and
				// 60 fps about 0.233 s remain.
				m_groundSwipe = m_OnGround;
				m_LaneSwitchingProgress = SwitchLaneSpeed - Time.deltaTime;
				TeleportActive(true);
			}
			else
			{
				m_BufferedLaneSwitch = 0;
				m_LaneSwitchingProgress = 0f;
			}
			m_CurrentLaneChangeDirection = m_BufferedLaneSwitch;
			m_BufferedLaneSwitch = 0;
		}
		else
		{
			// A swipe in the same direction is not handled here; it stays buffered and starts
			// another switch once this one finishes.
			if ((m_BufferedLaneSwitch > 0 && m_IsChangingLanesLeft) || (m_BufferedLaneSwitch < 0 && !m_IsChangingLanesLeft))
			{
				if (m_WallGrindState)
				{
					SetWallGrindState(false);
					m_Descending = false;
					m_JumpVelocity = m_WallRideSwipeJumpForce;
					m_WallGrindSwap = true;
				}
				else
				{
					m_CancelLaneChange = !m_CancelLaneChange;
				}
				m_CurrentLaneChangeDirection = m_BufferedLaneSwitch;
				m_BufferedLaneSwitch = 0;
			}
			if (!m_WallGrindState)
			{
				if (!m_CancelLaneChange)
				{
					m_LaneSwitchingProgress -= Time.deltaTime;
					if (m_LaneSwitchingProgress <= 0f)
					{
						SingletonMonoBehaviour<MissionManager>.Instance.ResetTimedMission(Mission.EObjectiveType.k_runInSameLane);
						CompleteLaneSwitch();
					}
					return;
				}
				m_LaneSwitchingProgress += Time.deltaTime;
				// While cancelling, the timer counts up, and the teleport effect ends 0.05 s
				// before the character is back.
				if (m_LaneSwitchingProgress >= SwitchLaneSpeed - 0.05f)
				{
					TeleportActive(false);
				}
				if (m_LaneSwitchingProgress >= SwitchLaneSpeed)
				{
					CompleteLaneSwitch();
					// After leaping off a wall back to the starting lane, a cast in the direction
					// of that leap looks for another wall ride surface; if one is there the jump
					// velocity rests and a switch toward it is queued, so the character can hop
					// from wall to wall.
					if (m_WallGrindSwap && m_BufferedLaneSwitch == 0 && Physics.SphereCast(m_CurrentLanePosition + m_HugoTransform.localPosition + m_LaneChangePosition, m_LaneChangeRadius, -m_LaneSwipeDirection, out m_RaycastHit, m_LaneChangeLength, 2304) && m_RaycastHit.collider.CompareTag("Trigger_WallGrind"))
					{
						m_JumpVelocity = m_GravityScale;
						if (m_IsChangingLanesLeft)
						{
							m_BufferedLaneSwitch = 1;
						}
						else
						{
							m_BufferedLaneSwitch = -1;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A cancelled switch keeps the lane it started from; either way the switch state is cleared
	/// and any teleport effect ended.
	/// </summary>
	private void CompleteLaneSwitch()
	{
		if (!m_CancelLaneChange)
		{
			m_CurrentLanePosition = m_NextLanePosition;
		}
		TeleportActive(false);
		ClearLaneChange();
	}

	/// <summary>
	/// Also releases the knocker lock and any forced start point.
	/// </summary>
	private void ClearLaneChange()
	{
		m_KnockerActive = false;
		m_CurrentLaneChangeDirection = 0;
		m_LanePositionOverride = default(Vector3?);
		m_LaneSwitchingProgress = 0f;
		m_LaneChanging = false;
	}

	/// <summary>
	/// Maps a tilt to a pose on the pipe: tilt 0.5 with the defaults gives x = 2 and y = 3.5 ×
	/// m_Pipefloor(0.5). Mathf.Sign returns 1 for zero, so at the centre the roll takes the
	/// positive side.
	/// </summary>
	public void PipeCurve(float lTilt, out Vector3 lPos, out Quaternion lRot)
	{
		lPos = Vector3.zero;
		lTilt = Mathf.Clamp(lTilt, -m_PipeTiltMax, m_PipeTiltMax);
		float lFloorHeight = m_Pipefloor.Evaluate(lTilt);
		lPos.x = lTilt * m_PipeWidth;
		lPos.y = lFloorHeight * m_PipeHeight;
		lRot = Quaternion.Euler(0f, 0f, Mathf.Sign(lTilt) * (m_PipefloorAngle.Evaluate(lTilt) * m_PipeAngle));
	}

	/// <summary>
	/// Predicts the start boost's length from the current driving velocity: distance to the peak,
	/// distance while slowing to base, and base speed for whatever of the total time is left. If
	/// the two ramps take longer than the total time, the cruise part is negative and shortens the
	/// length.
	/// </summary>
	public void CalculateStartBoostDistances(float pTotalStartBoostTime, out float pLength)
	{
		float lDistanceToPeak;
		float lTimeToPeak;
		CalculateDistanceToTargetVelocity(m_DrivingVelocity, m_BoostStartPeakVelocity, m_BoostStartAcceleration, 1f / 30f, out lDistanceToPeak, out lTimeToPeak);
		float lDistanceToBase;
		float lTimeToBase;
		CalculateDistanceToTargetVelocity(m_BoostStartPeakVelocity, m_BoostStartBaseVelocity, m_BoostStartDeceleration, 1f / 30f, out lDistanceToBase, out lTimeToBase);
		float lCruiseTime = pTotalStartBoostTime - lTimeToPeak - lTimeToBase;
		float lCruiseDistance = lCruiseTime * m_BoostStartBaseVelocity;
		pLength = lDistanceToPeak + lDistanceToBase + lCruiseDistance;
		float lDistanceAtPeak = DistanceUnscaled + lDistanceToPeak;
		float lDistanceAtBase = lDistanceAtPeak + lDistanceToBase;
		float lDistanceAtEnd = lDistanceAtBase + lCruiseDistance;
		MoonBug.Log("[StartBoost] StartBoost Total Distance atPeak " + lDistanceAtPeak.ToString("f2") + " atBase: " + lDistanceAtBase.ToString("f2") + " atEnd: " + lDistanceAtEnd.ToString("f2"));
	}

	/// <summary>
	/// Predicts where a rocket boost's sky coins start and how far the run at boost speed reaches.
	/// Driving 20 toward 30 at 10 takes 1 s and about 25 units; a 1 s intro adds nothing more, and
	/// a 0.5 s buffer starts the coins 15 units further on.
	/// </summary>
	public void CalculateSkyCoinDistances(float pSkyCoinTotalTime, float pBufferStartTime, out float pDistanceStart, out float pLength)
	{
		float lBoostSpeed = m_RocketBoostSpeed;
		float lDistanceTaken;
		float lTimeTaken;
		float lAcceleration = (!(m_DrivingVelocity < lBoostSpeed)) ? m_DecelerationBoost : m_AccelerationBoost;
		CalculateDistanceToTargetVelocity(m_DrivingVelocity, lBoostSpeed, lAcceleration, 1f / 30f, out lDistanceTaken, out lTimeTaken);
		if (m_BoostIntroTime > lTimeTaken)
		{
			float lExtraIntroTime = m_BoostIntroTime - lTimeTaken;
			lTimeTaken = m_BoostIntroTime;
			lDistanceTaken += lExtraIntroTime * lBoostSpeed;
		}
		pDistanceStart = DistanceUnscaled + lDistanceTaken + pBufferStartTime * lBoostSpeed;
		float lCruiseTime = pSkyCoinTotalTime - (lTimeTaken + pBufferStartTime);
		pLength = lCruiseTime * lBoostSpeed;
	}

	/// <summary>
	/// Steps velocity toward the target at a fixed timestep, updating velocity before adding
	/// distance, and ends with a partial step that lands exactly on the target. From 0 to 1 at 3
	/// with step 0.25: one full step gives v 0.75 and d 0.1875, then a third of a step gives d
	/// 0.2708 and t 0.333. Acceleration is a magnitude in both directions and must be above zero
	/// when the velocities differ; equal velocities give zero.
	/// </summary>
	public static void CalculateDistanceToTargetVelocity(float pStartVelocity, float pTargetVelocity, float pAcceleration, float pTimestep, out float pDistanceTaken, out float pTimeTaken)
	{
		if (pAcceleration < 0f)
		{
			throw new Exception("Expected acceleration to always be positive, even if TargetVelocity is less than start velocity.");
		}
		float lVelocity = pStartVelocity;
		float lDistance = 0f;
		pTimeTaken = 0f;
		if (pTargetVelocity > pStartVelocity)
		{
			while (lVelocity < pTargetVelocity)
			{
				float lVelocityStep = pTimestep * pAcceleration;
				if (lVelocity + lVelocityStep < pTargetVelocity)
				{
					lVelocity += lVelocityStep;
					lDistance += pTimestep * lVelocity;
					pTimeTaken += pTimestep;
					continue;
				}
				float lStepFraction = (pTargetVelocity - lVelocity) / lVelocityStep;
				lVelocity = pTargetVelocity;
				lDistance += lStepFraction * pTimestep * lVelocity;
				pTimeTaken += lStepFraction * pTimestep;
			}
		}
		else
		{
			while (lVelocity > pTargetVelocity)
			{
				float lVelocityStep = pTimestep * pAcceleration;
				if (lVelocity - lVelocityStep > pTargetVelocity)
				{
					lVelocity -= lVelocityStep;
					lDistance += pTimestep * lVelocity;
					pTimeTaken += pTimestep;
					continue;
				}
				float lStepFraction = (lVelocity - pTargetVelocity) / lVelocityStep;
				lVelocity = pTargetVelocity;
				lDistance += lStepFraction * pTimestep * lVelocity;
				pTimeTaken += lStepFraction * pTimestep;
			}
		}
		pDistanceTaken = lDistance;
	}

	/// <summary>
	/// Builds the local path of a jump for planning and gizmos. A normal jump repeats
	/// UpdateMotion's per-frame integration with m_JumpForce, without double jump or hover, until
	/// the height drops below zero. Boost and sky coin jumps sample their arcs at lSteps + 1 evenly
	/// spaced points over their durations. lMaxY is the highest height reached.
	/// </summary>
	public List<Vector3> CalculateApproxLocalJumpPositions(float lTimeStep, float lForwardsVelocity, JumpPathData.eJumpType lJumpType, bool lCalcExactFloorIntersect, out float lMaxY)
	{
		float lGravity = m_Gravity * m_Mass;
		List<Vector3> lPositions = new List<Vector3>(60);
		float lHeight = 0f;
		float lJumpVelocity = m_JumpForce;
		lMaxY = 0f;
		float lForwardDistance = 0f;
		if (lJumpType == JumpPathData.eJumpType.NormalJump)
		{
			// Each point is added before its step, so the first height below zero is never stored
			// as a point.
			while (lHeight >= 0f)
			{
				lPositions.Add(new Vector3(0f, lHeight, lForwardDistance));
				lHeight += lJumpVelocity * lTimeStep;
				lJumpVelocity -= lGravity * m_Drag * lTimeStep;
				lHeight -= lGravity * lTimeStep;
				lForwardDistance += lTimeStep * lForwardsVelocity;
				if (lMaxY < lHeight)
				{
					lMaxY = lHeight;
				}
			}
		}
		else if (lJumpType == JumpPathData.eJumpType.BoostJump)
		{
			PickupManager lPickupManager = SingletonMonoBehaviour<PickupManager>.Instance;
			Pickup lCoinJumpPickup = lPickupManager.FindPickupFromTag("Pickup_CoinJump");
			float lDuration = lPickupManager.GetUpgradedDuration(lCoinJumpPickup);
			// Duration comes from the coin jump pickup's upgraded duration, so the path matches
			// the upgrade level.
			int lSteps = Mathf.CeilToInt(lDuration / lTimeStep);
			for (float lStep = 0f; lStep <= lSteps; lStep += 1f)
			{
				float lProgress = lStep / lSteps;
				lHeight = m_CoinJumpArc.Evaluate(lProgress) * m_CoinJumpHeight;
				lForwardDistance = lProgress * lDuration * lForwardsVelocity;
				lPositions.Add(new Vector3(0f, lHeight, lForwardDistance));
				if (lMaxY < lHeight)
				{
					lMaxY = lHeight;
				}
			}
		}
		else
		{
			float lArcEndTime = m_SkyCoinsJumpArc[m_SkyCoinsJumpArc.length - 1].time;
			int lSteps = Mathf.CeilToInt(m_SkyCoinsJumpDuration / lTimeStep);
			for (float lStep = 0f; lStep <= lSteps; lStep += 1f)
			{
				float lProgress = lStep / lSteps;
				lHeight = m_SkyCoinsJumpArc.Evaluate(lArcEndTime * lProgress) * m_SkyCoinsJumpHeight;
				lForwardDistance = lProgress * m_SkyCoinsJumpDuration * lForwardsVelocity;
				lPositions.Add(new Vector3(0f, lHeight, lForwardDistance));
				if (lMaxY < lHeight)
				{
					lMaxY = lHeight;
				}
			}
		}
		// Adds the point where the last segment crosses zero height: last 0.5 and next −1.5 give a
		// fraction of 0.25 of the final forward step.
		if (lCalcExactFloorIntersect && lJumpType == JumpPathData.eJumpType.NormalJump)
		{
			float lLastHeight = lPositions[lPositions.Count - 1].y;
			float lFraction = -lLastHeight / (lHeight - lLastHeight);
			float lLastForwardDistance = lPositions[lPositions.Count - 1].z;
			lForwardDistance = lLastForwardDistance + lFraction * (lForwardDistance - lLastForwardDistance);
			lPositions.Add(new Vector3(0f, 0f, lForwardDistance));
		}
		return lPositions;
	}

	/// <summary>
	/// Sets this frame's local height and rotation for the current state, handles floor contact,
	/// landing and rail transitions, updates the camera height and then writes every transform
	/// through UpdatePositions.
	/// </summary>
	private void UpdateMotion()
	{
		switch (m_State)
		{
		case eState.Stopped:
			break;
		case eState.Skateboard:
			// Input tilt is doubled, clamped and approached by a fixed fraction each frame; on a
			// board a yaw offset is also taken from the gap between current and input tilt.
			m_tInputTilt = Mathf.Clamp(m_InputController.m_Tilt * 2f, -m_PipeTiltMax, m_PipeTiltMax);
			if (m_SkateboardState)
			{
				m_PipeRotation = (m_Tilt - m_tInputTilt) * 50f + 180f;
			}
			m_Tilt = Mathf.Lerp(m_Tilt, m_tInputTilt, m_PipeTiltSpeed);
			if (m_SkateboardState)
			{
				m_Tilt = Mathf.Clamp(m_Tilt, -m_PipeTiltMax, m_PipeTiltMax);
			}
			else
			{
				m_Tilt = Mathf.Clamp(m_Tilt, -m_PipeTiltSlideMax, m_PipeTiltSlideMax);
			}
			PipeCurve(m_Tilt, out m_HugoPos, out m_HugoRot);
			if (AnimationPrefix == eAnimationPrefix.Sliding)
			{
				m_PipeRotation = (m_PipeRotation + m_PipeRotationSpeed * Time.deltaTime) % 360f;
				m_HugoAnimationTransform.localRotation = Quaternion.Euler(0f, m_PipeRotation, 0f);
			}
			else
			{
				m_HugoAnimationTransform.localRotation = Quaternion.Euler(0f, m_PipeRotation, 0f);
			}
			break;
		case eState.SkateboardEnd:
			// The countdown drains faster at higher speed, twice as fast at twice the minimum
			// velocity, and the tilt eases from m_TiltPos toward 0 with it.
			m_SkateboardCooldown -= Time.deltaTime * (DrivingVelocity / m_MinVelocity);
			if (m_SkateboardCooldown <= 0f)
			{
				SetState(eState.Running);
			}
			else
			{
				m_Tilt = Mathf.Lerp(0f, m_TiltPos, m_SkateboardCooldown);
				PipeCurve(m_Tilt, out m_HugoPos, out m_HugoRot);
				if (AnimationPrefix == eAnimationPrefix.Sliding)
				{
					m_HugoAnimationTransform.localRotation = Quaternion.Euler(0f, Mathf.Lerp(180f, m_PipeRotation, m_SkateboardCooldown), 0f);
				}
			}
			break;
		case eState.Running:
		case eState.SkateboardStart:
		case eState.Tricks:
		case eState.Boss:
			if (IsDucking)
			{
				UpdateDucking();
			}
			// Starts from last frame's local height; one vertical model runs: boost rise or sky
			// jump, coin jump arc, or gravity.
			m_HugoPos = m_HugoTransform.localPosition;
			m_HugoRot = Quaternion.identity;
			if (m_BoostState != eBoostState.None)
			{
				if (m_Boost_JumpTimer < m_BoostIntroTime)
				{
					m_Boost_JumpTimer += Time.deltaTime;
					if (m_Boost_JumpTimer >= m_BoostIntroTime)
					{
						m_Boost_JumpTimer = m_BoostIntroTime;
					}
					// Rises over m_BoostIntroTime from the starting height to the sky coin height
					// along m_SkyCoins_Curve.
					m_HugoPos.y = m_Boost_StartHeight + m_SkyCoins_Curve.Evaluate(m_Boost_JumpTimer / m_BoostIntroTime) * (m_SkyCoins_Height - m_Boost_StartHeight);
				}
				else if (m_SkyCoinJumpState)
				{
					m_HugoPos.y = m_SkyCoins_Height + m_SkyCoinsJumpArc.Evaluate(m_SkyCoinJumpTimer * SkyCoinJumpTimeScale) * m_SkyCoinsJumpHeight;
					m_SkyCoinJumpTimer += Time.deltaTime;
					if (m_SkyCoinJumpTimer >= m_SkyCoinsJumpDuration)
					{
						m_SkyCoinJumpState = false;
					}
				}
			}
			else if (m_CoinJumpState)
			{
				PickupManager.PickupHandler lCoinJumpHandler = SingletonMonoBehaviour<PickupManager>.Instance.GetActivePickupHandler(ePickups.CoinJump);
				// The arc height is blended in over the first tenth of the duration, so the
				// character moves smoothly from where it was onto the arc.
				float lArcHeight = m_CoinJumpStartY + m_CoinJumpArc.Evaluate((lCoinJumpHandler.Duration - lCoinJumpHandler.TimeLeft) / lCoinJumpHandler.Duration) * m_CoinJumpHeight;
				m_HugoPos.y = Mathf.Lerp(m_HugoPos.y, lArcHeight, Mathf.Min(1f, (lCoinJumpHandler.Duration - lCoinJumpHandler.TimeLeft) / (lCoinJumpHandler.Duration * 0.1f)));
			}
			else
			{
				m_HugoPos.y += m_JumpVelocity * Time.deltaTime;
				// A slam drops the character by twice gravity per second on top of the resting
				// velocity set by SetSlamming.
				if (m_SlammingState)
				{
					m_HugoPos.y -= m_GravityScale * 2f * Time.deltaTime;
					m_DoubleJumpTimer = 0f;
				}
				else
				{
					if (SingletonMonoBehaviour<PickupManager>.Instance.DoubleJump || (m_SkateboardState && SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.JumpHeight)))
					{
						// With double jump, once velocity has fallen to the resting value it is
						// held there for m_DoubleJumpHangTime, a hover at the peak.
						if (m_JumpVelocity <= m_GravityScale && m_DoubleJumpTimer > 0f)
						{
							m_DoubleJumpTimer -= Time.deltaTime;
							m_JumpVelocity = m_GravityScale;
						}
						else
						{
							m_JumpVelocity -= m_GravityScale * m_Drag * Time.deltaTime;
						}
						if (m_TunnelView && m_HugoPos.y > m_TunnleHeight)
						{
							m_HugoPos.y = m_TunnleHeight;
						}
					}
					else
					{
						m_JumpVelocity -= m_GravityScale * m_Drag * Time.deltaTime;
					}
					m_HugoPos.y -= m_GravityScale * Time.deltaTime;
				}
				// On a wall ride the height is pinned to the wall, and grind time and distance
				// accrue.
				if (m_WallGrindState)
				{
					if (m_JumpVelocity < m_GravityScale)
					{
						m_JumpVelocity = m_GravityScale;
					}
					m_HugoPos.y = m_WallGrindHeight + m_WallrightHeightOffset;
					m_GrindTime += Time.deltaTime;
					m_GrindDistance += DrivingVelocityDelta;
					GrindEffect(true);
				}
				if (m_JumpVelocity < 0f)
				{
					m_JumpVelocity = 0f;
				}
			}
			// If the lane point is more than one unit from the root, the vertical part of that gap
			// is added to the local height, keeping the world height continuous when the root
			// snaps to it in UpdatePositions.
			if (Vector3.Distance(m_HugoTransformRoot.position, m_InterpolatedLanePosition) > 1f)
			{
				if (m_HugoTransformRoot.position.y > m_InterpolatedLanePosition.y)
				{
					m_HugoPos.y += m_HugoTransformRoot.position.y - m_InterpolatedLanePosition.y;
				}
				else
				{
					m_HugoPos.y -= m_InterpolatedLanePosition.y - m_HugoTransformRoot.position.y;
				}
			}
			if (m_HugoPos.y <= 0.001f)
			{
				m_HugoPos.y = 0f;
			}
			// The floor probe starts above the character and sweeps down at least 1.1 units or the
			// frame's travel, plus the sphere's diameter and the vertical move since the last
			// physics step, so the sweep covers the whole frame's movement.
			m_tDistance = Vector3.Distance(Vector3.Scale(m_OldCollisionTransform, Vector3.up), Vector3.Scale(m_HugoCollisionTransform.position, Vector3.up));
			m_tRayLength = DrivingVelocityDelta;
			if (m_tRayLength < 1.1f)
			{
				m_tRayLength = 1.1f;
			}
			m_tRayLength += m_WalkableSphereRadius * 2f + m_tDistance;
			m_RaycastOffset1 = m_InterpolatedLanePosition;
			m_RaycastOffset1.y += m_HugoPos.y + m_tRayLength;
			m_RaycastHitList = Physics.SphereCastAll(m_RaycastOffset1, m_WalkableSphereRadius, Vector3.down, m_tRayLength + 0.02f, 3328);
			m_tFloorHit = false;
			// The floor is checked when anything was hit or the character is at track level; with
			// no hit at track level the floor is taken as height 0.
			if (m_RaycastHitList.Length > 0 || m_HugoPos.y <= 0.001f)
			{
				Collider lFloorCollider = null;
				m_tFloorOffset = 100f;
				for (int i = 0; i < m_RaycastHitList.Length; i++)
				{
					// The nearest hit with positive distance wins; hits at zero distance, which
					// started inside a collider, are skipped.
					if (m_RaycastHitList[i].distance > 0f && m_RaycastHitList[i].distance < m_tFloorOffset)
					{
						m_RaycastHit = m_RaycastHitList[i];
						m_tFloorOffset = m_RaycastHit.distance;
						m_tFloorHit = true;
					}
				}
				if (m_tFloorHit)
				{
					m_tFloorOffset = m_RaycastHit.point.y - m_InterpolatedLanePosition.y;
					lFloorCollider = m_RaycastHit.collider;
					// On a board, the floor collider's local pitch becomes the new target of the
					// pitch blend; grind rails keep the current target.
					if (AnimationPrefix == eAnimationPrefix.Board && lFloorCollider != null && !lFloorCollider.CompareTag("ObstacleGrindRail"))
					{
						float lFloorPitch = lFloorCollider.transform.localRotation.eulerAngles.x;
						if (Mathf.Approximately(lFloorPitch, 0f))
						{
							lFloorPitch = 0f;
						}
						if (!Mathf.Approximately(lFloorPitch, m_HugoRotDestinationNew))
						{
							m_HugoRotDestinationOld = WrapAngle(m_HugoRotDestinationNew);
							m_HugoRotDestinationNew = WrapAngle(lFloorPitch);
							m_HugoRotDestinationTime = 1f;
						}
					}
					// The floor collider is recorded in the obstacle cast's last-seen list unless
					// it is on layer 10.
					if (lFloorCollider.gameObject.layer != 10 && !m_LastCollider.Contains(lFloorCollider.GetHashCode()))
					{
						m_LastCollider.Add(lFloorCollider.GetHashCode());
					}
				}
				else
				{
					m_tFloorOffset = 0f;
					if (!Mathf.Approximately(0f, m_HugoRotDestinationNew))
					{
						m_HugoRotDestinationOld = WrapAngle(m_HugoRotDestinationNew);
						m_HugoRotDestinationNew = 0f;
						m_HugoRotDestinationTime = 1f;
					}
				}
				// Floor above the current height lifts the character onto it. A rise faster than
				// resting continues, and when already grounded this frame's decay is given back so
				// stepping onto higher floor does not eat into a jump; otherwise velocity resets
				// to resting.
				if (m_tFloorOffset > m_HugoPos.y)
				{
					if (m_JumpVelocity > m_GravityScale)
					{
						if (m_tFloorHit && m_OnGround && lFloorCollider != null)
						{
							m_JumpVelocity += m_GravityScale * m_Drag * Time.deltaTime;
						}
					}
					else
					{
						m_JumpVelocity = m_GravityScale;
					}
					m_HugoPos.y = m_tFloorOffset;
				}
				// The rest runs only when not rising: rail contact switches Board to Grind or
				// OnFoot to RailOnFoot and accrues grind stats, and leaving a rail switches back.
				if (m_JumpVelocity <= m_GravityScale)
				{
					if (m_tFloorHit && lFloorCollider != null && lFloorCollider.CompareTag("ObstacleGrindRail"))
					{
						switch (AnimationPrefix)
						{
						case eAnimationPrefix.Board:
							AnimationPrefix = eAnimationPrefix.Grind;
							if (!m_SlammingState)
							{
								m_HugoAnimationManager.PlayAnimationInstant("Transition_BoardToGrind");
								PlayAnimationQueued("Cycle");
								m_AudioSkateboardChange.PlayClip();
							}
							GrindStateChange(m_RaycastHit.collider);
							break;
						case eAnimationPrefix.Grind:
							m_GrindTime += Time.deltaTime;
							// On a rail, each whole unit of grind distance plays a tick and bumps
							// the UI counter, the skateboard timer gains time from the grind
							// recharging power, and manual time refills.
							if (m_OnGround)
							{
								m_GrindDistance += DrivingVelocityDelta;
								if (m_GrindDistance - m_OLDGrindDistance >= 1f)
								{
									m_AudioScoreIncrement.PlayClip();
									m_OLDGrindDistance = m_GrindDistance;
									SingletonMonoBehaviour<UI>.Instance.m_GrindDistance++;
								}
								if (m_SkateboardPickupHandler != null)
								{
									m_SkateboardPickupHandler.ExtraTime(SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerValue(eSkateboardPower.GrindRecharging) * 0.01f * Time.deltaTime);
								}
								m_ManualTimer += Time.deltaTime * m_ManualTimeRecharge;
								if (m_ManualTimer > ManualTime)
								{
									m_ManualTimer = ManualTime;
								}
								UISingletonScreen<HUDEndlessPage>.Instance.GrindManualProgress(ManualTimeNormalised);
								GrindEffect(true);
							}
							break;
						case eAnimationPrefix.OnFoot:
							if (!m_SlammingState)
							{
								AnimationPrefix = eAnimationPrefix.RailOnFoot;
								PlayAnimation("Cycle");
							}
							else
							{
								AnimationPrefix = eAnimationPrefix.RailOnFoot;
							}
							break;
						}
					}
					else
					{
						switch (AnimationPrefix)
						{
						case eAnimationPrefix.Grind:
							GrindManual(true);
							AnimationPrefix = eAnimationPrefix.Board;
							if (!m_SlammingState)
							{
								m_HugoAnimationManager.PlayAnimationInstant("Transition_GrindToBoard");
								PlayAnimationQueued("Cycle");
								m_AudioSkateboardChange.PlayClip();
							}
							break;
						case eAnimationPrefix.RailOnFoot:
							if (!m_SlammingState)
							{
								if (IsAnimationOfTypePlaying("JumpDescending"))
								{
									m_HugoAnimationManager.PlayAnimationInstant("OnFoot_JumpDescending_Out");
									AnimationPrefix = eAnimationPrefix.OnFoot;
									PlayAnimationQueued("Cycle");
								}
								else
								{
									AnimationPrefix = eAnimationPrefix.OnFoot;
									PlayAnimation("Cycle");
								}
							}
							else
							{
								AnimationPrefix = eAnimationPrefix.OnFoot;
							}
							break;
						case eAnimationPrefix.Board:
							if (m_GrindState && m_ManualTimer < 0f)
							{
								GrindManual(true);
							}
							break;
						}
					}
					// First grounded frame after being airborne: a slam ends in a duck with slam
					// effects, otherwise a landing sound plays per prefix; landing on a rail also
					// registers it with the grind combo.
					if (!m_OnGround)
					{
						if (m_SlammingState)
						{
							DuckingState(true);
							m_SlamEffect.Play();
							m_SlammingState = false;
							switch (AnimationPrefix)
							{
							case eAnimationPrefix.Grind:
								m_AudioSkateboardGrindSlam.PlayClip();
								GrindStateChange(m_RaycastHit.collider);
								break;
							case eAnimationPrefix.Board:
								m_AudioSkateboardSlam.PlayClip();
								break;
							case eAnimationPrefix.OnFoot:
								m_AudioSlam.PlayClip();
								break;
							}
						}
						else
						{
							if (IsAnimationOfTypePlaying("JumpDescending") || IsAnimationOfTypePlaying("JumpDescending_Out") || IsAnimationOfTypePlaying("JumpAscending"))
							{
								PlayAnimation("Cycle");
							}
							switch (AnimationPrefix)
							{
							case eAnimationPrefix.Grind:
								m_AudioSkateboardLandRail.PlayClip();
								GrindStateChange(m_RaycastHit.collider);
								break;
							case eAnimationPrefix.Board:
								m_AudioSkateboardLand.PlayClip();
								break;
							case eAnimationPrefix.OnFoot:
								// The on-foot landing sound depends on the selected avatar index;
								// other indices play none.
								switch (SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex)
								{
								case (int)eAvatar.Hugo:
									m_AudioLand.PlayClip();
									break;
								case (int)eAvatar.Ronaldo:
									m_AudioRonaldoLand.PlayClip();
									break;
								}
								break;
							}
						}
						if (m_JumpVelocity <= m_GravityScale)
						{
							m_JumpVelocity = m_GravityScale;
						}
						m_OnGround = true;
					}
				}
			}
			else
			{
				// Airborne: the pitch target returns to level. When the height fell since last
				// frame and the character is not shocked, hit or slamming, it starts descending;
				// leaving the ground while descending arms the jump grace timer.
				if (!Mathf.Approximately(0f, m_HugoRotDestinationNew))
				{
					m_HugoRotDestinationOld = WrapAngle(m_HugoRotDestinationNew);
					m_HugoRotDestinationNew = 0f;
					m_HugoRotDestinationTime = 1f;
				}
				if (!m_ShockedState && !m_HugoAnimationManager.CurrentAnimation.EndsWith("Hit") && !m_SlammingState && m_YPos > m_HugoPos.y)
				{
					if (m_OnGround)
					{
						m_JumpVelocity = m_GravityScale;
					}
					if (!m_Descending && !m_WallGrindState && !m_HugoAnimationManager.IsPlayingTypeOf(AnimationName("JumpDescending")) && m_BoostState == eBoostState.None)
					{
						PlayAnimation("JumpDescending");
					}
					m_Descending = true;
				}
				if (m_OnGround)
				{
					GrindEffect(false);
					if (m_Descending)
					{
						m_JumpGraceTimer = m_JumpGraceTime;
					}
				}
				m_AirTime += DrivingVelocityDelta;
				m_OnGround = false;
			}
			if (m_State == eState.SkateboardStart)
			{
				m_SkateboardCooldown -= Time.deltaTime;
				if (m_SkateboardCooldown <= 0f)
				{
					SetState(eState.Skateboard);
				}
			}
			// The pitch blend runs at four units per second and finishes in 0.25 s.
			if (m_HugoRotDestinationTime > 0f)
			{
				m_HugoRotDestinationTime -= Time.deltaTime * 4f;
				m_HugoRot = Quaternion.Euler(Mathf.Lerp(m_HugoRotDestinationOld, m_HugoRotDestinationNew, 1f - m_HugoRotDestinationTime), 0f, 0f);
			}
			break;
		case eState.Damaged:
			break;
		case eState.Animation:
			// Animation state: the curve gives the height at fraction time/duration, and the z
			// offset falls by the current velocity eased to zero over the duration; the callback
			// runs once at the end.
			m_AnimationTime += Time.deltaTime;
			if (m_AnimationTime >= m_CurrentAnimationTime)
			{
				m_AnimationTime = m_CurrentAnimationTime;
				if (m_CurrentAnimationCallback != null)
				{
					m_CurrentAnimationCallback();
					m_CurrentAnimationCallback = null;
				}
			}
			else
			{
				m_HugoRot = Quaternion.identity;
				m_HugoPos = Vector3.zero;
				m_AnimationPosOffset -= Mathf.Lerp(m_CurrentVelocity, 0f, 1f / m_CurrentAnimationTime * m_AnimationTime) * Time.deltaTime;
				m_HugoPos.z = m_AnimationPosOffset;
				m_HugoPos.y = m_CurrentAnimationCurve.Evaluate(1f / m_CurrentAnimationTime * m_AnimationTime);
			}
			break;
		}
		if (!m_Teleporting)
		{
			m_BobShadow.SetActive(m_OnGround);
		}
		// Camera height eases toward the character on the ground, drops at once when the character
		// falls below it, and is pushed when the character rises m_CameraPushHeight above it;
		// during the boost rise it eases, then sits at sky height. A coin jump that pushes the
		// camera holds it at the jump's start height until the pickup runs out.
		if (!m_CameraDrag)
		{
			if (m_BoostState != eBoostState.None)
			{
				if (m_Boost_JumpTimer < m_BoostIntroTime)
				{
					m_CameraHeight = Mathf.Lerp(m_CameraHeight, m_HugoPos.y, Time.deltaTime * 10f);
				}
				else
				{
					m_CameraHeight = m_SkyCoins_Height;
				}
			}
			else if (m_OnGround)
			{
				m_CameraHeight = Mathf.Lerp(m_CameraHeight, m_HugoPos.y, Time.deltaTime * 10f);
			}
			else if (m_HugoPos.y < m_CameraHeight)
			{
				m_CameraHeight = m_HugoPos.y;
			}
			else if (m_HugoPos.y > m_CameraHeight + m_CameraPushHeight)
			{
				m_CameraHeight = m_HugoPos.y - m_CameraPushHeight;
				if (m_CoinJumpState)
				{
					m_CameraDrag = true;
				}
			}
		}
		else
		{
			PickupManager.PickupHandler lCoinJumpHandler = SingletonMonoBehaviour<PickupManager>.Instance.GetActivePickupHandler(ePickups.CoinJump);
			m_CameraHeight = m_CoinJumpStartY;
			if (lCoinJumpHandler.TimeLeft <= 0f)
			{
				m_CameraHeight = m_HugoPos.y;
				m_CameraDrag = false;
			}
		}
		UpdatePositions();
	}

	/// <summary>
	/// Order matters: the character's local pose is written before its world position is copied to
	/// the collision transform, and m_YPos keeps this frame's height for next frame's falling
	/// check.
	/// </summary>
	private void UpdatePositions()
	{
		m_FloorPosition = m_InterpolatedLanePosition + m_InterpolatedLaneOrientation * Vector3.up * m_CameraHeight;
		m_HugoTransform.localPosition = m_HugoPos;
		m_HugoTransform.localRotation = m_HugoRot;
		m_HugoAnimationTransform.localRotation = m_HugoLaneSwitchOrientation;
		m_HugoCollisionTransform.localPosition = m_HugoTransform.position;
		m_HugoCollisionTransform.localRotation = m_InterpolatedLaneOrientation;
		m_TeleportPosition.z = m_InterpolatedLanePosition.z;
		m_HugoTransformTeleport.localPosition = m_TeleportPosition;
		m_HugoTransformRoot.position = m_InterpolatedLanePosition;
		m_HugoTransformRoot.rotation = m_InterpolatedLaneOrientation;
		m_YPos = m_HugoPos.y;
		m_FloorTransform.position = m_FloorPosition;
		m_FloorTransform.rotation = m_InterpolatedLaneOrientation;
	}

	/// <summary>
	/// Brings an angle into −180..180, so 350 becomes −10 and pitch blends take the short way.
	/// </summary>
	private float WrapAngle(float angleIn)
	{
		while (angleIn < -180f)
		{
			angleIn += 360f;
		}
		while (angleIn > 180f)
		{
			angleIn -= 360f;
		}
		return angleIn;
	}

	/// <summary>
	/// Real-time interpolation from lMin to lMax at lScale per second since lStartTime, unaffected
	/// by timeScale; once elapsed × lScale reaches 1 it returns lMax. From 0 to 10 at scale 2, 0.25
	/// s gives 5.
	/// </summary>
	private float TimeLerp(float lMin, float lMax, float lStartTime, float lScale)
	{
		if ((Time.realtimeSinceStartup - lStartTime) * lScale < 1f)
		{
			if (lMin > lMax)
			{
				return Mathf.Lerp(lMax, lMin, 1f - (Time.realtimeSinceStartup - lStartTime) * lScale);
			}
			return Mathf.Lerp(lMin, lMax, (Time.realtimeSinceStartup - lStartTime) * lScale);
		}
		return lMax;
	}

	/// <summary>
	/// Sweeps the body capsule a short way forward and hands the hits to CheckCollisions. The
	/// results replace the last-seen list, so each collider triggers once per continuous contact,
	/// and a frame with no hits clears the list.
	/// </summary>
	private void UpdateCollisionObstacle()
	{
		m_tHugoRotation = m_HugoTransform.rotation;
		if (m_ControlState == eControlState.Invert)
		{
			m_tHugoRotation *= m_HugoBossRotation;
		}
		m_tFlags = 150784;
		if (!IsDucking)
		{
			m_RaycastHitList = Physics.CapsuleCastAll(m_HugoTransform.position + m_tHugoRotation * m_CC_RootPos, m_HugoTransform.position + m_tHugoRotation * m_CC_StandPos, m_CC_Radius, Vector3.forward, m_CC_Distance, m_tFlags);
		}
		else
		{
			m_RaycastHitList = Physics.CapsuleCastAll(m_HugoTransform.position + m_tHugoRotation * m_CC_RootPos, m_HugoTransform.position + m_tHugoRotation * m_CC_DuckPos, m_CC_Radius, Vector3.forward, m_CC_Distance, m_tFlags);
		}
		if (m_RaycastHitList != null && m_RaycastHitList.Length > 0)
		{
			m_NewCollider.Clear();
			m_TrackCollision = false;
			CheckCollisions(m_RaycastHitList);
			m_LastCollider.Clear();
			m_LastCollider.AddRange(m_NewCollider);
		}
		else
		{
			m_LastCollider.Clear();
		}
	}

	/// <summary>
	/// The first pass flags a hit on layer 10 for this pass; the second fires
	/// OnTriggerEnterInternal for colliders not seen last frame, once even when the list holds one
	/// twice.
	/// </summary>
	private void CheckCollisions(RaycastHit[] lHitList)
	{
		if (lHitList == null)
		{
			return;
		}
		int i = 0;
		for (i = 0; i < lHitList.Length; i++)
		{
			if (lHitList[i].collider.gameObject.layer == 10)
			{
				m_TrackCollision = true;
				break;
			}
		}
		int lColliderId = 0;
		for (i = 0; i < lHitList.Length; i++)
		{
			lColliderId = lHitList[i].collider.GetInstanceID();
			if (!m_LastCollider.Contains(lColliderId))
			{
				if (!m_NewCollider.Contains(lColliderId))
				{
					OnTriggerEnterInternal(lHitList[i].collider);
					m_NewCollider.Add(lColliderId);
				}
			}
			else if (!m_NewCollider.Contains(lColliderId))
			{
				m_NewCollider.Add(lColliderId);
			}
		}
	}

	/// <summary>
	/// A sphere cast one unit ahead sends OnTriggerEnter to every collider it meets, in every frame
	/// they overlap.
	/// </summary>
	private void UpdateCollisionRangeActivator()
	{
		int i = 0;
		m_RaycastOffset1 = Vector3.zero;
		m_RaycastOffset1.z = 1f;
		m_RaycastHitList = Physics.SphereCastAll(m_HugoTransform.position + m_tHugoRotation * m_RaycastOffset1, 0.5f, m_HugoTransform.rotation * Vector3.forward, 1f, 98304);
		for (i = 0; i < m_RaycastHitList.Length; i++)
		{
			m_RaycastHitList[i].collider.SendMessage("OnTriggerEnter", null);
		}
	}

	/// <summary>
	/// Eases driving velocity toward the speed the state and boost call for, then advances by one
	/// frame's distance. Stopped and Animation stand still, and a debug override wins over
	/// everything else.
	/// </summary>
	private void UpdateDriving()
	{
		switch (m_State)
		{
		case eState.Stopped:
		case eState.Animation:
			m_DrivingVelocity = 0f;
			break;
		case eState.Running:
		case eState.SkateboardStart:
		case eState.Skateboard:
		case eState.SkateboardEnd:
		case eState.Tricks:
		case eState.Boss:
			if (m_DebugVelocityOverride >= 0f)
			{
				m_DrivingVelocity = m_DebugVelocityOverride;
				break;
			}
			if (m_BoostState == eBoostState.StartBoost)
			{
				// A start boost runs in two phases: accelerate to the target; on reaching it, if
				// the target is above base speed, the target drops to base and the following
				// frames decelerate onto it.
				if (m_DrivingVelocity <= m_StartBoost_TargetVelocity)
				{
					m_DrivingVelocity += m_StartBoost_CurrentAcceleration * Time.deltaTime;
					if (m_DrivingVelocity > m_StartBoost_TargetVelocity)
					{
						m_DrivingVelocity = m_StartBoost_TargetVelocity;
						if (m_StartBoost_TargetVelocity > m_BoostStartBaseVelocity)
						{
							MoonBug.Log(string.Format("[StartBoost] PeakVelocity reached at: {0} (Unscaled)", DistanceUnscaled));
							m_StartBoost_TargetVelocity = m_BoostStartBaseVelocity;
						}
					}
				}
				else if (m_DrivingVelocity > m_StartBoost_TargetVelocity)
				{
					m_DrivingVelocity -= m_StartBoost_CurrentDeceleration * Time.deltaTime;
					if (m_DrivingVelocity < m_StartBoost_TargetVelocity)
					{
						MoonBug.Log(string.Format("[StartBoost]  BaseVelocity reached at: {0} (Unscaled)", DistanceUnscaled));
						m_DrivingVelocity = m_StartBoost_TargetVelocity;
					}
				}
			}
			else if (m_BoostState == eBoostState.RocketBoost)
			{
				if (m_DrivingVelocity < m_RocketBoostSpeed)
				{
					m_DrivingVelocity += m_AccelerationBoost * Time.deltaTime;
					if (m_DrivingVelocity > m_RocketBoostSpeed)
					{
						m_DrivingVelocity = m_RocketBoostSpeed;
					}
				}
				else
				{
					m_DrivingVelocity -= m_DecelerationBoost * Time.deltaTime;
					if (m_DrivingVelocity < m_RocketBoostSpeed)
					{
						m_DrivingVelocity = m_RocketBoostSpeed;
					}
				}
			}
			else if (m_DrivingVelocity < m_CurrentVelocity)
			{
				m_DrivingVelocity += m_Acceleration * Time.deltaTime;
				if (m_DrivingVelocity >= m_CurrentVelocity)
				{
					m_DrivingVelocity = m_CurrentVelocity;
				}
			}
			else if (m_DrivingVelocity > m_CurrentVelocity)
			{
				m_DrivingVelocity -= m_Deceleration * Time.deltaTime;
			}
			break;
		}
		Advance(DrivingVelocityDelta);
	}

	/// <summary>
	/// Cycle is requested 0.05 s before the duck ends, and m_DuckingEnd stops DuckingState from
	/// requesting it again when the timer runs out.
	/// </summary>
	private void UpdateDucking()
	{
		m_DuckingTimer -= Time.deltaTime;
		if (m_DuckingTimer <= 0.05f && !m_DuckingEnd)
		{
			m_DuckingEnd = true;
			PlayAnimation("Cycle");
		}
		else if (m_DuckingTimer <= 0f)
		{
			DuckingState(false);
		}
	}

	/// <summary>
	/// Adds this frame's distance, scores it and moves both lanes forward; during a lane switch it
	/// also interpolates the sideways position, leans the character and checks for walls.
	/// </summary>
	private void Advance(float lDistanceDelta)
	{
		if (!m_TutorialState)
		{
			m_DistanceUnscaled += lDistanceDelta;
			m_Distance += lDistanceDelta * DistanceScale;
		}
		// Score counts whole units only once more than one has built up: a last score at 9 and a
		// distance of 10.4 score 1 unit and store 10.
		if (!m_TutorialState && m_Distance - m_OldDistance > 1f)
		{
			int lWholeUnits = (int)(m_Distance - m_OldDistance);
			SingletonMonoBehaviour<UI>.Instance.AddScoreMultiplier(lWholeUnits * m_DistanceScoreMultiplier);
			if (m_SkateboardState && m_GrindState && m_BoostState == eBoostState.None)
			{
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_grindDistance, lWholeUnits);
			}
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_noCoinsDistance, lWholeUnits);
			// Shown when a scoring frame crosses a multiple of 500, which a boost's several units a
			// frame may pass over.
			if ((int)m_Distance / 500 > (int)m_OldDistance / 500)
			{
				UISingletonScreen<HUDEndlessPage>.Instance.ShowDistance((int)m_Distance / 500 * 500);
			}
			m_OldDistance = (int)m_Distance;
		}
		// Counted even during the tutorial.
		m_Power_Distance += lDistanceDelta;
		if (m_Power_Distance > 100f)
		{
			SingletonMonoBehaviour<OutfitPowerManager>.Instance.DistancePower();
			m_Power_Distance -= 100f;
		}
		// Both lanes share the forward coordinate, so a switch moves only sideways.
		m_CurrentLanePosition.z += lDistanceDelta;
		m_NextLanePosition.z = m_CurrentLanePosition.z;
		if (m_LaneChanging)
		{
			float lDistanceCurve = LaneSwitchingProgressCurve;
			if (m_LanePositionOverride.HasValue)
			{
				m_InterpolatedLanePosition = Vector3.Lerp(m_LanePositionOverride.Value, m_NextLanePosition, lDistanceCurve);
			}
			else
			{
				m_InterpolatedLanePosition = Vector3.Lerp(m_CurrentLanePosition, m_NextLanePosition, lDistanceCurve);
			}
			// Roll lean applies only to switches started on the ground while not rising; airborne
			// switches outside boosts get yaw only.
			if (m_groundSwipe && m_JumpVelocity <= m_GravityScale)
			{
				m_HugoLaneSwitchOrientation = Quaternion.Euler(0f, m_LaneChangeYRotationCurve.Evaluate(lDistanceCurve) * m_LaneChangeYRotationMax * m_CurrentLaneChangeDirection, m_LaneChangeZRotationCurve.Evaluate(lDistanceCurve) * m_LaneChangeZRotationMax * m_CurrentLaneChangeDirection);
			}
			else if (m_BoostState == eBoostState.None)
			{
				m_HugoLaneSwitchOrientation = Quaternion.Euler(0f, m_LaneChangeYRotationCurve.Evaluate(lDistanceCurve) * m_LaneChangeYRotationMax * m_CurrentLaneChangeDirection, 0f);
			}
			// Sideways cast toward the target lane. A wall ride surface stops the character
			// against it and starts a ride; other non-rail hits stop the character and send it
			// back, unless EngageScylla reports the hit ends the run.
			if (Physics.SphereCast(m_CurrentLanePosition + m_HugoTransform.localPosition + m_LaneChangePosition, m_LaneChangeRadius, m_LaneSwipeDirection, out m_RaycastHit, m_LaneChangeLength, 2304))
			{
				string lAnimation = string.Empty;
				m_tLaneSwipeBounce = false;
				if (!m_CancelLaneChange)
				{
					if (m_RaycastHit.collider.CompareTag("Trigger_WallGrind"))
					{
						m_HugoLaneSwitchOrientation = Quaternion.identity;
						if (m_IsChangingLanesLeft)
						{
							if (m_InterpolatedLanePosition.x - m_LaneChangeSize < m_RaycastHit.point.x)
							{
								m_tLaneSwipeBounce = true;
								lAnimation = "WallRideCycleL";
								m_InterpolatedLanePosition.x = m_RaycastHit.point.x + m_LaneChangeSize;
								m_HugoAnimationTransform.localPosition = new Vector3(-0.3f, 0f, 0f);
								// Sets the timer to match the distance covered: width 3, covered
								// 1.2 and speed 0.25 give 0.1, and the flip after
								// SetWallGrindState turns that into 0.15 remaining, so the
								// fraction done reads 0.4.
								m_LaneSwitchingProgress = SwitchLaneSpeed / Mathf.Abs(m_NextLanePosition.x - m_CurrentLanePosition.x) * Mathf.Abs(m_InterpolatedLanePosition.x - m_CurrentLanePosition.x);
							}
						}
						else if (m_InterpolatedLanePosition.x + m_LaneChangeSize > m_RaycastHit.point.x)
						{
							m_tLaneSwipeBounce = true;
							lAnimation = "WallRideCycleR";
							m_InterpolatedLanePosition.x = m_RaycastHit.point.x - m_LaneChangeSize;
							m_HugoAnimationTransform.localPosition = new Vector3(0.3f, 0f, 0f);
							m_LaneSwitchingProgress = SwitchLaneSpeed / Mathf.Abs(m_CurrentLanePosition.x - m_NextLanePosition.x) * Mathf.Abs(m_CurrentLanePosition.x - m_InterpolatedLanePosition.x);
						}
						// A ride starts only if the character reached the wall; its height comes
						// from the wall, and on a board the wall also counts as a grind rail.
						if (m_tLaneSwipeBounce)
						{
							SetWallGrindState(true);
							m_WallGrindHeight = m_RaycastHit.collider.transform.position.y;
							if (m_SkateboardState)
							{
								GrindStateChange(m_RaycastHit.collider);
							}
							PlayAnimationInstant(lAnimation);
							m_LaneSwitchingProgress = SwitchLaneSpeed - m_LaneSwitchingProgress;
						}
					}
					else if (!m_RaycastHit.collider.CompareTag("ObstacleGrindRail"))
					{
						if (m_WallGrindState)
						{
							SetWallGrindState(false);
						}
						else
						{
							if (m_IsChangingLanesLeft)
							{
								if (m_InterpolatedLanePosition.x - m_LaneChangeSize < m_RaycastHit.point.x && m_IsChangingLanesLeft)
								{
									if (m_InterpolatedLanePosition.x - m_LaneChangeSize - m_RaycastHit.point.x > 0.2f)
									{
										lAnimation = "GlanceL";
									}
									else
									{
										lAnimation = "BounceL";
									}
									m_InterpolatedLanePosition.x = m_RaycastHit.point.x + m_LaneChangeSize;
									m_LaneSwitchingProgress = SwitchLaneSpeed / Mathf.Abs(m_NextLanePosition.x - m_CurrentLanePosition.x) * Mathf.Abs(m_InterpolatedLanePosition.x - m_CurrentLanePosition.x);
									m_tLaneSwipeBounce = true;
								}
							}
							else if (m_InterpolatedLanePosition.x + m_LaneChangeSize > m_RaycastHit.point.x && !m_IsChangingLanesLeft)
							{
								if (m_RaycastHit.point.x - (m_InterpolatedLanePosition.x + m_LaneChangeSize) > 0.2f)
								{
									lAnimation = "GlanceR";
								}
								else
								{
									lAnimation = "BounceR";
								}
								m_InterpolatedLanePosition.x = m_RaycastHit.point.x - m_LaneChangeSize;
								m_LaneSwitchingProgress = SwitchLaneSpeed / Mathf.Abs(m_CurrentLanePosition.x - m_NextLanePosition.x) * Mathf.Abs(m_CurrentLanePosition.x - m_InterpolatedLanePosition.x);
								m_tLaneSwipeBounce = true;
							}
							// After a bounce the timer is set the same way, the switch is toggled
							// into cancel so it runs back, and the wall goes into the last-seen
							// list so the obstacle cast does not treat it as a new hit.
							if (m_tLaneSwipeBounce)
							{
								m_LaneSwitchingProgress = SwitchLaneSpeed - m_LaneSwitchingProgress;
								if (!EngageScylla(m_RaycastHit.collider))
								{
									SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.CameraShake = true;
									// The bounce clip and sound play when a name was picked, or
									// outside the tutorial with no usable respawn point.
									if (!string.IsNullOrEmpty(lAnimation) || (!m_TutorialState && !HasRespawnPoint()))
									{
										PlayAnimationInstant(lAnimation);
										PlayAnimationQueued("Cycle");
										m_AudioLaneBounce.PlayClip();
									}
									m_HugoLaneSwitchOrientation = Quaternion.identity;
									m_CancelLaneChange = !m_CancelLaneChange;
									m_LastCollider.Add(m_RaycastHit.collider.GetInstanceID());
								}
							}
						}
					}
				}
				else
				{
					// While already cancelling, a repeated hit is only recorded as seen.
					m_LastCollider.Add(m_RaycastHit.collider.GetInstanceID());
				}
			}
			else if (m_WallGrindState)
			{
				SetWallGrindState(false);
			}
			return;
		}
		// Not switching: in a rocket boost sky jump the character pitches along the arc's slope
		// one frame ahead; otherwise the lean eases back by 20% a frame.
		if (m_BoostState == eBoostState.RocketBoost && m_SkyCoinJumpState)
		{
			float lHeight = m_SkyCoins_Height + m_SkyCoinsJumpArc.Evaluate(m_SkyCoinJumpTimer * SkyCoinJumpTimeScale) * m_SkyCoinsJumpHeight;
			float lNextHeight = m_SkyCoins_Height + m_SkyCoinsJumpArc.Evaluate((m_SkyCoinJumpTimer + Time.deltaTime) * SkyCoinJumpTimeScale) * m_SkyCoinsJumpHeight;
			m_HugoLaneSwitchOrientation = Quaternion.LookRotation(new Vector3(0f, lNextHeight - lHeight, m_CurrentVelocity * Time.deltaTime), Vector3.up);
		}
		else
		{
			m_HugoLaneSwitchOrientation = Quaternion.Lerp(m_HugoLaneSwitchOrientation, Quaternion.identity, 0.2f);
		}
		m_InterpolatedLanePosition = m_CurrentLanePosition;
	}

	/// <summary>
	/// Rail contact on a board: the first rail starts a combo with full manual time, every rail
	/// feeds GrindCombo, and the skateboard pickup timer is paused while grinding.
	/// </summary>
	private void GrindStateChange(Collider lRailCollider)
	{
		if (m_SkateboardState)
		{
			if (!m_GrindState)
			{
				GrindStateReset();
				UISingletonScreen<HUDEndlessPage>.Instance.GrindComboStart();
				m_GrindEffect.gameObject.SetActive(true);
				m_GrindState = true;
				m_ManualTimer = ManualTime;
				m_GrindManualState = false;
			}
			GrindCombo(TrackObjectCollision.FindGrindGroup(lRailCollider));
			PauseSkateboard(true);
			GrindEffect(true);
		}
	}

	/// <summary>
	/// Ends a grind combo, reporting lFail to the HUD, resumes the skateboard timer and leaves the
	/// Tricks state.
	/// </summary>
	private void GrindStateEnd(bool lFail)
	{
		if (m_GrindState)
		{
			UISingletonScreen<HUDEndlessPage>.Instance.GrindComboEnd(lFail);
			m_GrindEffect.gameObject.SetActive(false);
			GrindStateReset();
			PauseSkateboard(false);
			m_GrindState = false;
			if (m_State == eState.Tricks)
			{
				SetState(eState.Running);
			}
		}
	}

	private void PauseSkateboard(bool lState)
	{
		SingletonMonoBehaviour<PickupManager>.Instance.PausePickup(ePickups.Skateboard, lState);
	}

	/// <summary>
	/// The combo starts from the outfit's combo multiplier power, so with power 2 the first rail
	/// makes it 3; grind distance starts at 1.
	/// </summary>
	private void GrindStateReset()
	{
		GrindManual(false);
		m_GrindRailID = string.Empty;
		m_GrindRailCombo = SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerValue(eSkateboardPower.ComboMultiplier);
		m_GrindDistance = 1f;
		m_OLDGrindDistance = m_GrindDistance;
		UISingletonScreen<HUDEndlessPage>.Instance.GrindReset();
	}

	/// <summary>
	/// Only a new, non-empty rail id counts: it resets manual and distance, adds one to the combo
	/// and session max, and grows the sparks with the combo up to level 5. Combo 3 gives size 0.45,
	/// rate 80 and scale 1.6.
	/// </summary>
	private void GrindCombo(string lRailID)
	{
		if (!string.IsNullOrEmpty(lRailID) && lRailID != m_GrindRailID)
		{
			GrindManual(false);
			m_GrindDistance = 1f;
			m_OLDGrindDistance = m_GrindDistance;
			UISingletonScreen<HUDEndlessPage>.Instance.GrindNewRail();
			m_GrindRailID = lRailID;
			m_GrindRailCombo++;
			GrindComboSessionMax = Mathf.Max(GrindComboSessionMax, m_GrindRailCombo);
			SingletonMonoBehaviour<MissionManager>.Instance.SetGrindCombo(m_GrindRailCombo);
			int lEffectLevel = Mathf.Clamp(m_GrindRailCombo, 0, 5);
			m_GrindEffect.startSize = 0.3f + lEffectLevel * 0.05f;
			m_GrindEffect.emissionRate = 20 + lEffectLevel * 20;
			m_GrindEffect.transform.localScale = Vector3.one * (lEffectLevel * 0.2f + 1f);
			if (m_GrindRailCombo >= 1)
			{
				m_AudioMultiplierIncrement.PlayClip();
				UISingletonScreen<HUDEndlessPage>.Instance.GrindComboMultiplier(m_GrindRailCombo);
			}
		}
	}

	/// <summary>
	/// Acts only on a change while on a rail or wall; starting resets grind distance to 1.
	/// </summary>
	private void GrindEffect(bool lState)
	{
		if ((AnimationPrefix == eAnimationPrefix.Grind || m_WallGrindState) && m_GrindingState != lState)
		{
			m_GrindingState = lState;
			if (lState)
			{
				m_GrindEffect.Play();
				m_GrindDistance = 1f;
				m_OLDGrindDistance = m_GrindDistance;
				UISingletonScreen<HUDEndlessPage>.Instance.GrindNewRail();
			}
			else
			{
				m_GrindEffect.Stop();
				UISingletonScreen<HUDEndlessPage>.Instance.GrindEnd();
			}
		}
	}

	/// <summary>
	/// Manual mode keeps the combo alive off the rail while Update drains the timer; turning it on
	/// lets the skateboard timer run again.
	/// </summary>
	private void GrindManual(bool lState)
	{
		UISingletonScreen<HUDEndlessPage>.Instance.GrindManualEnabled(lState);
		if (lState)
		{
			PauseSkateboard(false);
		}
		m_GrindManualState = lState;
	}

	/// <summary>
	/// A boost start stops sparks and manual; its end puts a held combo into manual, so it drains
	/// unless a rail is reached.
	/// </summary>
	private void PauseGrinding(bool lState)
	{
		if (m_GrindState)
		{
			if (lState)
			{
				GrindEffect(false);
				GrindManual(false);
			}
			else
			{
				GrindManual(true);
			}
		}
	}

	/// <summary>
	/// Starts a run: the tutorial flag is read only outside boosts, a free skateboard is given
	/// without counting toward the skateboard mission, and the intro chase begins.
	/// </summary>
	public void StartRunning()
	{
		SetState(eState.Running);
		if (m_BoostState == eBoostState.None)
		{
			m_TutorialState = !SingletonMonoBehaviour<GameController>.Instance.tutorialComplete;
			UISingletonScreen<HUDEndlessPage>.Instance.ShowMenu();
		}
		SingletonMonoBehaviour<MissionManager>.Instance.StartTimedMission(Mission.EObjectiveType.k_runInSameLane);
		SetSkateboard(true);
		PlayAnimationInstant("Cycle");
		StartIntroScyllaChase();
		UILabel label = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel ScoreMultiplier");
		label.text = "x" + CurrentScoreMultiplier;
		SingletonMonoBehaviour<CharacterManager>.Instance.ResetFace();
	}

	/// <summary>
	/// Starts with a small hop and the theme start camera, switching to the follow camera after 2
	/// s.
	/// </summary>
	public void StartRunningStartDelay()
	{
		SetState(eState.Running);
		SetCameraState("FollowThemeStart", false);
		m_JumpVelocity = m_ThemeIntroJumpForce;
		Invoke("StartRunningCameraChange", 2f);
	}

	public void StartRunningCameraChange()
	{
		SetCameraState(m_CameraFollow, false);
	}

	/// <summary>
	/// Changes state and returns true, or returns false when already there; lForce reruns
	/// BeginState for the same state. Every change drops buffered input.
	/// </summary>
	private bool SetState(eState lState, bool lForce = false)
	{
		if (m_State != lState || lForce)
		{
			EndState(m_State);
			m_State = lState;
			ClearControlStates();
			BeginState(lState);
			return true;
		}
		return false;
	}

	private void EndState(eState state)
	{
	}

	/// <summary>
	/// Entry actions; Damaged shows the death flash and calls Death two frames later.
	/// </summary>
	private void BeginState(eState state)
	{
		switch (state)
		{
		case eState.Stopped:
			m_DrivingVelocity = 0f;
			m_SlammingState = false;
			IsDucking = false;
			SingletonMonoBehaviour<PickupManager>.Instance.PausePickups(true);
			m_SkateboardEffect.Stop();
			MovementAudioStop();
			break;
		case eState.Damaged:
			TeleportActive(false);
			SingletonMonoBehaviour<UI>.Instance.DisableAllPanels();
			SingletonMonoBehaviour<UI>.Instance.DisplayPanel("FlashDeath", true);
			this.InvokeFrameFF("Death", 2);
			break;
		case eState.Animation:
			m_AnimationTime = 0f;
			m_AnimationPosOffset = 0f;
			break;
		}
	}

	/// <summary>
	/// Second entry of the context, or null when it has fewer than two.
	/// </summary>
	private string GetCutsceneTheme(ResMan.Context pThemeContext)
	{
		if (pThemeContext.count >= 2)
		{
			return pThemeContext[1];
		}
		return null;
	}

	/// <summary>
	/// Returns true when the jump is taken. A wall ride ends in a full jump, and in the wingsuit a
	/// jump starts a sky coin arc; otherwise the character must be grounded or within the grace
	/// time. Slams and coin or sky jumps block it.
	/// </summary>
	public bool SetJumping()
	{
		if (m_State == eState.Running || m_State == eState.Boss)
		{
			if (!m_SlammingState && !m_CoinJumpState && !m_SkyCoinJumpState)
			{
				if (m_WallGrindState)
				{
					SetWallGrindState(false);
					m_Descending = false;
					m_JumpVelocity = m_JumpForce;
				}
				else
				{
					if (AnimationPrefix == eAnimationPrefix.Wingsuit)
					{
						m_SkyCoinJumpState = true;
						m_SkyCoinJumpTimer = 0f;
						m_AudioWingSuitJump.PlayClip();
						return true;
					}
					if (m_OnGround || m_JumpGraceTimer > 0f)
					{
						SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_jump, 1);
						PlayAnimationInstant("JumpAscending");
						m_Descending = false;
						IsDucking = false;
						// The double jump pickup or the skateboard jump power gives the stronger
						// jump and its hover time.
						if (SingletonMonoBehaviour<PickupManager>.Instance.DoubleJump || (m_SkateboardState && SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.JumpHeight)))
						{
							m_JumpVelocity = m_DoubleJumpForce;
							m_DoubleJumpTimer = m_DoubleJumpHangTime;
							if (m_DoubleJumpParticleEmitter != null)
							{
								m_DoubleJumpParticleEmitter.Play();
							}
							switch (AnimationPrefix)
							{
							case eAnimationPrefix.OnFoot:
							case eAnimationPrefix.SpringBoots:
								m_AudioDoubleJump.PlayClip();
								break;
							case eAnimationPrefix.RailOnFoot:
								m_AudioDoubleJump.PlayClip();
								break;
							case eAnimationPrefix.Board:
							case eAnimationPrefix.Grind:
								m_AudioSkateboardDoubleJump.PlayClip();
								break;
							}
						}
						else
						{
							m_JumpVelocity = m_JumpForce;
							switch (AnimationPrefix)
							{
							case eAnimationPrefix.OnFoot:
								m_AudioJump.PlayClip();
								break;
							case eAnimationPrefix.RailOnFoot:
								m_AudioJump.PlayClip();
								break;
							case eAnimationPrefix.Board:
							case eAnimationPrefix.Grind:
								m_AudioSkateboardJump.PlayClip();
								break;
							}
						}
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Short hop used for lane switches on a grind rail; it also stands the character up from a
	/// duck.
	/// </summary>
	public bool SetSwipeJumping()
	{
		if (m_State == eState.Running || m_State == eState.Boss)
		{
			if (!m_SlammingState && m_OnGround)
			{
				m_JumpVelocity = m_SwipeJumpForce;
				if (IsDucking)
				{
					PlayAnimationInstant("Cycle");
					IsDucking = false;
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Down swipe: on the ground a duck, in the air a slam, on a wall a drop into a slam. Returns
	/// true in Running or Boss outside the wingsuit, even when a duck was already on.
	/// </summary>
	public bool SetDucking()
	{
		if ((m_State == eState.Running || m_State == eState.Boss) && AnimationPrefix != eAnimationPrefix.Wingsuit)
		{
			if (m_WallGrindState)
			{
				SetWallGrindState(false);
				SetSlamming();
			}
			else if (!m_OnGround)
			{
				SetSlamming();
			}
			else
			{
				DuckingState(true);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Ends any coin or sky jump, resets to resting velocity and plays the slam; UpdateMotion then
	/// pulls the character down at twice gravity until it lands.
	/// </summary>
	public void SetSlamming()
	{
		m_SkyCoinJumpState = false;
		m_SlammingState = true;
		if (m_CoinJumpState)
		{
			PickupCallback_CoinJump(false);
		}
		m_CameraDrag = false;
		m_JumpVelocity = m_GravityScale;
		PlayAnimation("Slam");
	}

	/// <summary>
	/// In the tutorial a board is free when none is active; otherwise the state must allow it, no
	/// board or wingsuit may be active, and UI.UseSkateboard must supply one, else the HUD shows
	/// that none are left.
	/// </summary>
	public void SetSkateboardCallback()
	{
		if ((m_TutorialState && !SingletonMonoBehaviour<PickupManager>.Instance.Skateboard) || ((m_State == eState.Running || m_State == eState.Boss || m_State == eState.Skateboard) && !m_SkateboardState && AnimationPrefix != eAnimationPrefix.Wingsuit && !SingletonMonoBehaviour<PickupManager>.Instance.Skateboard))
		{
			if (m_TutorialState || SingletonMonoBehaviour<UI>.Instance.UseSkateboard())
			{
				SetSkateboard();
			}
			else
			{
				SingletonMonoBehaviour<UI>.Instance.GetHUDEndlessPage.ShowNoSkateboards();
			}
		}
	}

	/// <summary>
	/// Activates the skateboard pickup and the pickups tied to active outfit powers. The speed
	/// power swaps the follow camera name, applied now unless a coin jump owns the camera.
	/// </summary>
	private void SetSkateboard(bool isStart = false)
	{
		m_SkateboardPickupHandler = SingletonMonoBehaviour<PickupManager>.Instance.OnPickup(null, "Pickup_Skateboard", false);
		if (SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.Magnet))
		{
			SingletonMonoBehaviour<PickupManager>.Instance.OnPickup(null, "Pickup_MagnetSkateboard");
		}
		if (SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.Invincibility))
		{
			SingletonMonoBehaviour<PickupManager>.Instance.OnPickup(null, "Pickup_InvincibilitySkateboard");
		}
		if (SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.CoinMultiplier))
		{
			SingletonMonoBehaviour<PickupManager>.Instance.OnPickup(null, "Pickup_CoinMultiplierSkateboard");
		}
		if (SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.SpeedBoost))
		{
			m_CameraFollow = "FollowSpeed";
			if (!m_CoinJumpState)
			{
				SetCameraState(m_CameraFollow);
			}
			SpeedParticles(true);
		}
		if (!isStart)
		{
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_useSkateboards, 1);
		}
	}

	/// <summary>
	/// lState true drops the board without cancelling the skateboard mission, as at the tutorial
	/// end; false is a crash that cancels it. Either way the perfect run is lost and a grind combo
	/// ends as failed.
	/// </summary>
	private void LoseSkateboard(bool lState)
	{
		if (lState)
		{
			if (m_SkateboardPickupHandler != null)
			{
				m_SkateboardPickupHandler.StopCooldown();
			}
		}
		else
		{
			SingletonMonoBehaviour<MissionManager>.Instance.CancelSkateboard();
		}
		m_PerfectSkateboard = false;
		SingletonMonoBehaviour<PickupManager>.Instance.EndPickup(ePickups.Skateboard, true);
		m_SkateboardPickupHandler = null;
		GrindStateEnd(true);
	}

	/// <summary>
	/// Ignored when already in the requested state. Starting a duck sets the timer and plays a
	/// sound per avatar or for the board; ending one plays Cycle unless UpdateDucking already
	/// queued it.
	/// </summary>
	private void DuckingState(bool lState)
	{
		if (IsDucking == lState)
		{
			return;
		}
		IsDucking = lState;
		if (!lState)
		{
			if (!m_DuckingEnd)
			{
				PlayAnimation("Cycle");
			}
		}
		else
		{
			m_DuckingEnd = false;
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_roll, 1);
			PlayAnimationInstant("Duck");
			if (!m_SkateboardState)
			{
				switch (SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex)
				{
				case (int)eAvatar.Hugo:
					m_AudioDuck.PlayClip();
					break;
				case (int)eAvatar.Ronaldo:
					m_AudioRonaldoDuck.PlayClip();
					break;
				}
			}
			else
			{
				m_AudioSkateboardDuck.PlayClip();
			}
			m_DuckingTimer = m_DuckingTime;
		}
	}

	/// <summary>
	/// The flag is set even in the wingsuit, where nothing else changes; SetBoostState later reads
	/// it to pick Board or OnFoot when the boost ends. Ending the board inside the pipe switches to
	/// sliding in a duck; elsewhere the character returns on foot.
	/// </summary>
	private void SkateboardState(bool lState, bool lTransition)
	{
		m_SkateboardState = lState;
		if (AnimationPrefix == eAnimationPrefix.Wingsuit)
		{
			return;
		}
		if (lState)
		{
			if (AnimationPrefix != eAnimationPrefix.Board)
			{
				if (lTransition)
				{
					m_AudioSkateboardChange.PlayClip();
					if (AnimationPrefix == eAnimationPrefix.OnFoot)
					{
						m_HugoAnimationManager.PlayAnimation("Transition_OnFootToBoard", false);
						AnimationPrefix = eAnimationPrefix.Board;
						PlayAnimationQueued("Cycle");
					}
					else
					{
						AnimationPrefix = eAnimationPrefix.Board;
						PlayAnimation("Cycle");
					}
				}
				else
				{
					AnimationPrefix = eAnimationPrefix.Board;
					PlayAnimationInstant("Cycle");
				}
				SingletonMonoBehaviour<MissionManager>.Instance.StartSkateboard();
				StopScyllaChase();
			}
			m_PerfectSkateboard = true;
			return;
		}
		TeleportActive(false);
		if (m_State == eState.Skateboard)
		{
			AnimationPrefix = eAnimationPrefix.Sliding;
			PlayAnimation("Cycle");
			IsDucking = true;
		}
		else
		{
			if (AnimationPrefix != eAnimationPrefix.OnFoot)
			{
				AnimationPrefix = eAnimationPrefix.OnFoot;
				PlayAnimation("Cycle");
			}
			IsDucking = false;
		}
		if (lTransition)
		{
			m_SkateboardEffect.Play();
		}
		SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_skateboardNoCrash, 1);
		if (m_PerfectSkateboard)
		{
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("SkillsToPayTheBills", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_SkateboardsPerfect", 1));
		}
		m_SkateboardPickupHandler = null;
		if (SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.SpeedBoost))
		{
			m_CameraFollow = "Follow";
			if (!m_CoinJumpState)
			{
				SetCameraState(m_CameraFollow);
			}
			SpeedParticles(false);
		}
	}

	/// <summary>
	/// Shared entry and exit of both boosts: input is cleared, velocity rests, the start height of
	/// the rise is stored, the skateboard and double jump timers pause for the boost, and the
	/// camera culling mask is adjusted. Entering takes off in the wingsuit unless already high or
	/// mid jump; leaving restores the board or foot prefix and a fall.
	/// </summary>
	private void SetBoostState(eBoostState lState)
	{
		m_BoostState = lState;
		StopScyllaChase();
		if (m_BoostState == eBoostState.None)
		{
			if (m_State == eState.Running || m_State == eState.Boss)
			{
				SetCameraState(m_CameraFollow);
			}
		}
		else
		{
			if (lState == eBoostState.StartBoost)
			{
				m_StartBoost_TargetVelocity = m_BoostStartVelocity;
				m_StartBoost_CurrentAcceleration = m_AccelerationBoost;
				m_StartBoost_CurrentDeceleration = m_DecelerationBoost;
			}
			SetCameraState("FollowBoost");
			m_CoinJumpState = false;
			m_CameraDrag = false;
		}
		ClearControlStates();
		m_JumpVelocity = m_GravityScale;
		m_SlammingState = false;
		m_Boost_StartHeight = m_HugoTransform.localPosition.y;
		Camera lMainCamera = SingletonMonoBehaviour<UI>.Instance.m_MainCameraGO.GetComponent<Camera>();
		lMainCamera.cullingMask &= -1048577;
		lMainCamera.cullingMask &= -33554433;
		SingletonMonoBehaviour<PickupManager>.Instance.PausePickup(ePickups.Skateboard, m_BoostState != eBoostState.None);
		SingletonMonoBehaviour<PickupManager>.Instance.PausePickup(ePickups.DoubleJump, m_BoostState != eBoostState.None);
		if (m_BoostState != eBoostState.None)
		{
			AnimationPrefix = eAnimationPrefix.Wingsuit;
			m_HugoAnimationManager.Stop();
			if (m_CoinJumpState || m_SkyCoinJumpState || m_Boost_StartHeight > m_SkyCoins_Height)
			{
				PlayAnimationInstant("Cycle");
			}
			else
			{
				PlayAnimationInstant("TakeOff");
				PlayAnimationQueued("Cycle");
			}
			lMainCamera.cullingMask |= 33554432;
		}
		else
		{
			lMainCamera.cullingMask |= 1048576;
			if (m_SkateboardState)
			{
				AnimationPrefix = eAnimationPrefix.Board;
			}
			else
			{
				AnimationPrefix = eAnimationPrefix.OnFoot;
			}
			PlayAnimation("JumpDescending");
			m_SkyCoinJumpState = false;
		}
		m_Boost_JumpTimer = 0f;
	}

	/// <summary>
	/// Applies the camera now unless a tunnel or duck view holds it in Running or Boss, in which
	/// case the name waits in m_CameraName.
	/// </summary>
	private void SetCameraState(string lName, bool doTransition = true)
	{
		if ((m_State != eState.Running && m_State != eState.Boss) || (!m_TunnelView && !m_DuckView))
		{
			m_GameController.SetCameraBehaviour(lName, doTransition);
		}
		else
		{
			m_CameraName = lName;
		}
	}

	/// <summary>
	/// Leaving a ride marks the lane switch cancelled so it runs back to the starting lane, resets
	/// the side offset and stops sparks.
	/// </summary>
	private void SetWallGrindState(bool lState)
	{
		if (m_WallGrindState != lState)
		{
			if (!lState)
			{
				m_CancelLaneChange = true;
				m_HugoAnimationTransform.localPosition = Vector3.zero;
				GrindEffect(false);
			}
			m_WallGrindState = lState;
		}
	}

	/// <summary>
	/// Called from the Damaged state: ends the run, hides the main camera and shows the save me
	/// screen.
	/// </summary>
	public void Death()
	{
		SingletonMonoBehaviour<CameraController>.Instance.ClearCameraBehaviour();
		EndGame();
		SingletonMonoBehaviour<CameraController>.Instance.mainCamera.gameObject.SetActive(false);
		SingletonMonoBehaviour<GameController>.Instance.Death();
		UISingletonScreen<HUDEndlessPage>.Instance.HideMenu();
		UISingletonScreen<SaveMeScreen>.Instance.ShowMenu();
	}

	/// <summary>
	/// Stops everything the run started and parks the character at the origin; Death also calls it
	/// before the save me screen.
	/// </summary>
	public void EndGame()
	{
		m_HideItemsTime = float.MaxValue;
		m_SlowDownTime = 0f;
		m_DrivingVelocity = 0f;
		Time.timeScale = 1f;
		if (m_RoofTransform != null)
		{
			m_RoofTransform.gameObject.SetActive(true);
			m_RoofTransform = null;
		}
		this.CancelInvokeFF("StartSkyCoinsParticles");
		m_GrindEffect.gameObject.SetActive(false);
		StartSkyCoinsParticles(false);
		SpeedParticles(false);
		m_SkateboardEffect.Stop();
		SingletonMonoBehaviour<Scylla>.Instance.ScyllaEnd();
		SetState(eState.Stopped);
		SingletonMonoBehaviour<HugoVideoRecorder>.Instance.StopRecording();
		GrindStateEnd(true);
		UISingletonScreen<HUDEndlessPage>.Instance.EndGame();
		SetInitialPositionAndRotation(Vector3.zero, Quaternion.identity);
		SingletonMonoBehaviour<MissionManager>.Instance.StopTimedMission(Mission.EObjectiveType.k_runInSameLane);
	}

	/// <summary>
	/// Resets the swipe interpreter and drops every buffered request.
	/// </summary>
	public void ClearControlStates()
	{
		SingletonMonoBehaviour<SwipeInterpreter>.Instance.Reset();
		m_BufferedJumping = false;
		m_BufferedDucking = false;
		m_BufferedSkateboard = false;
		m_BufferedLaneSwitch = 0;
	}

	/// <summary>
	/// World point at the front of the standing capsule: stand offset plus lane point, pushed
	/// forward by radius and cast distance; rotation is not applied.
	/// </summary>
	public Vector3 GetHugoCollisionFront()
	{
		return new Vector3(m_CC_StandPos.x + m_InterpolatedLanePosition.x, m_CC_StandPos.y + m_InterpolatedLanePosition.y, m_CC_StandPos.z + m_InterpolatedLanePosition.z + m_CC_Radius + m_CC_Distance);
	}

	/// <summary>
	/// Routes a new contact by layer. Hits on layers 8 and 11 during a lane switch glance off and
	/// change speed when not caught and grounded; outside a switch they respawn in the tutorial or
	/// go to TriggerObstacle. Layer 14 goes to TriggerEffect and layer 17 records a respawn point.
	/// </summary>
	public void OnTriggerEnterInternal(Collider lCollider)
	{
		if (m_State == eState.Damaged || m_State == eState.Stopped)
		{
			return;
		}
		switch (lCollider.gameObject.layer)
		{
		case 16:
			break;
		case 15:
			break;
		case 8:
		case 11:
			if (m_TrackCollision)
			{
				break;
			}
			if (m_LaneSwitchingProgress > 0f && !m_CancelLaneChange && !lCollider.CompareTag("ObstacleGrindRail"))
			{
				if (!EngageScylla(lCollider) && m_OnGround)
				{
					if (m_IsChangingLanesLeft)
					{
						PlayAnimationInstant("GlanceL");
					}
					else
					{
						PlayAnimationInstant("GlanceR");
					}
					PlayAnimationQueued("Cycle");
					m_AudioLaneBounce.PlayClip();
					SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.CameraShake = true;
					// Speed is multiplied by 1.4 minus the fraction of switch time left: with half
					// left it becomes ×0.9, near the end up to ×1.4.
					m_DrivingVelocity *= (1.4f - 1f / SwitchLaneSpeed * m_LaneSwitchingProgress);
				}
			}
			else if (!lCollider.CompareTag("ObstacleGrindRail"))
			{
				if (m_TutorialState)
				{
					// Without a usable respawn point, the current distance is recorded with the
					// origin as the point.
					if (!HasRespawnPoint())
					{
						TriggerRespawn(null);
					}
					SetToRespawnPoint();
					SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Flash", true);
					SingletonMonoBehaviour<Scylla>.Instance.ScyllaEnd();
				}
				else
				{
					TriggerObstacle(lCollider);
				}
			}
			break;
		case 14:
			TriggerEffect(lCollider);
			break;
		case 17:
			TriggerRespawn(lCollider);
			break;
		}
	}

	/// <summary>
	/// Ignored while damaged, during a coin jump and during the brief window after a recovery.
	/// </summary>
	private void TriggerObstacle(Collider lCollider)
	{
		if (m_State != eState.Damaged && !m_CoinJumpState && m_RecoveryTime <= 0.0001f)
		{
			ObstacleHit(lCollider.tag, lCollider);
		}
	}

	/// <summary>
	/// Restores normal time and clears lane items from CurrentVelocity × m_SkateboardRecoveryTime
	/// ahead.
	/// </summary>
	public void HideLaneItems()
	{
		Time.timeScale = 1f;
		float lClearDistance = CurrentVelocity * m_SkateboardRecoveryTime;
		SingletonMonoBehaviour<GameController>.Instance.endlessController.DestroyLaneItems(lClearDistance, float.MaxValue, 0f, TrackNodeLayerMgr.DestroyType.SkateboardCollision, TrackLayer.RangeType.Partial);
	}

	public void ObstacleHit(string lTag, Collider lCollider)
	{
		// Whether the obstacle is sent the trigger so it can react, and whether the crack panel shows.
		bool lNotifyObstacle = false;
		bool lShowCrack = false;
		m_DamageState = eDamageState.None;
		// Checks run in order: any boost, then invincibility, then skateboard, then on foot; only
		// the on-foot branch sets damage, and under invincibility an unlisted tag starts a
		// recovery.
		if (m_BoostState != eBoostState.None)
		{
			switch (lTag)
			{
			case "ObstacleNoKill":
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_findHiddenRoutes, 1);
				lNotifyObstacle = true;
				break;
			}
		}
		else if (SingletonMonoBehaviour<PickupManager>.Instance.Invincibility)
		{
			switch (lTag)
			{
			case "ObstacleNoKill":
			case "Obstacle":
			case "ObstacleGrind":
			case "ObstacleExplode":
			case "ObstacleBearTrap":
			case "ObstacleGrindRail":
				lNotifyObstacle = true;
				break;
			default:
				StartHugoRecovery();
				break;
			}
		}
		else if (m_SkateboardState)
		{
			// On a board the crack shows for all but hidden routes; solid obstacles cost the
			// board, rails are ignored, and unlisted tags cost the board and start a recovery.
			lShowCrack = true;
			switch (lTag)
			{
			case "ObstacleNoKill":
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_findHiddenRoutes, 1);
				lNotifyObstacle = true;
				lShowCrack = false;
				break;
			case "Obstacle":
			case "ObstacleGrind":
			case "ObstacleExplode":
			case "ObstacleBearTrap":
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_softHitObstacle, 1);
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_tripOver, 1);
				lNotifyObstacle = true;
				SkateboardHit();
				break;
			case "ObstacleGrindRail":
				break;
			default:
				SkateboardHit();
				StartHugoRecovery();
				break;
			}
		}
		else
		{
			// On foot, the tag picks the damage kind; unlisted tags are generic damage unless
			// debug invincibility is on.
			switch (lTag)
			{
			case "ObstacleIndestructable":
				m_DamageState = eDamageState.Splat;
				break;
			case "ObstacleTrample":
				m_DamageState = eDamageState.Trample;
				break;
			case "ObstacleTrain":
				m_DamageState = eDamageState.Trample;
				break;
			case "ObstacleFall":
				m_DamageState = eDamageState.Generic;
				break;
			case "ObstacleExplode":
				m_DamageState = eDamageState.Generic;
				break;
			case "ObstacleBearTrap":
				m_DamageState = eDamageState.Generic;
				break;
			case "ObstacleNoKill":
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_findHiddenRoutes, 1);
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("Juggernaut", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_Hidden", 1));
				lNotifyObstacle = true;
				break;
			case "ObstacleGrindRail":
				break;
			case "ObstacleGrind":
				m_DamageState = eDamageState.Generic;
				lNotifyObstacle = true;
				lShowCrack = true;
				break;
			case "ObstacleCroco":
				m_DamageState = eDamageState.Generic;
				break;
			case "Obstacle":
			case "Glance":
			default:
				if (m_DebugInvincible)
				{
					lNotifyObstacle = true;
					lShowCrack = true;
					break;
				}
				if (m_BoostState == eBoostState.None)
				{
					m_DamageState = eDamageState.Generic;
				}
				break;
			}
		}
		if (lShowCrack)
		{
			SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Crack", true);
		}
		if (lNotifyObstacle && lCollider != null)
		{
			lCollider.BroadcastMessage("OnTriggerEnter", lCollider, SendMessageOptions.DontRequireReceiver);
		}
		// Debug invincibility clears damage only after the obstacle was notified.
		if (m_DebugInvincible)
		{
			m_DamageState = eDamageState.None;
		}
		// A damaging hit stores the collider and cutscene type, logs a metrics event with the
		// obstacle name or tag and the distances, then enters Damaged.
		if (m_DamageState != eDamageState.None)
		{
			m_DamageCollider = lCollider;
			TrackSystemHelper.TryGetCutsceneType(lCollider, out m_DamageCollisionCutsceneType);
			TrackObjectCollision lTrackObject = lCollider.GetComponentInParent<TrackObjectCollision>();
			Dictionary<string, object> lParameters = new Dictionary<string, object>();
			if (lTrackObject != null)
			{
				if (string.IsNullOrEmpty(lTrackObject.metricDeathName))
				{
					Debug.LogError("Expected metricDeathName this to have been setup already for: " + lTrackObject.name, lTrackObject.gameObject);
				}
				lParameters.Add("CollisionObject", lTrackObject.metricDeathName);
			}
			else
			{
				lParameters.Add("Collider", lTag);
			}
			lParameters.Add("Distance", Distance.ToString("f0"));
			lParameters.Add("DistanceUnscaled", DistanceUnscaled.ToString("f0"));
			lParameters.Add("DrivingVelocity", DrivingVelocity.ToString("f1"));
			BrivaRo.Metrics.MetricsManager.LogEvent("GamePlay", "Death", lParameters);
			SetState(eState.Damaged);
		}
	}

	/// <summary>
	/// Loses the board as a crash, plays the hit, returns to foot and drops the tunnel and duck
	/// views.
	/// </summary>
	private void SkateboardHit()
	{
		LoseSkateboard(false);
		PlayAnimationInstant("Hit");
		AnimationPrefix = eAnimationPrefix.OnFoot;
		PlayAnimationQueued("Cycle");
		m_AudioHit.PlayClip();
		SetDuckView(false);
		SetTunnelView(false);
	}

	/// <summary>
	/// Freezes time, shows the smokescreen and arms HideLaneItems after
	/// m_HideParticleFillScreenTime of real time; HideLaneItems restores time. Invoke counts scaled
	/// time, so the smokescreen's 2 s begin once time runs again.
	/// </summary>
	public void StartHugoRecovery()
	{
		SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_tripOver, 1);
		m_RecoveryTime = m_HideParticleFillScreenTime;
		m_HideItemsTime = Time.unscaledTime + m_HideParticleFillScreenTime;
		Time.timeScale = 0f;
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Smokescreen", true);
		Invoke("EndHugoRecovery", 2f);
	}

	/// <summary>
	/// Stops the pending smokescreen end and disarms the item clearing.
	/// </summary>
	public void CancelHugoRecovery()
	{
		CancelInvoke("EndHugoRecovery");
		m_HideItemsTime = float.MaxValue;
	}

	private void EndHugoRecovery()
	{
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Smokescreen", false);
	}

	/// <summary>
	/// Routes effect triggers by tag; any unlisted tag gets OnTriggerEnter sent to it.
	/// </summary>
	private void TriggerEffect(Collider lCollider)
	{
		switch (lCollider.tag)
		{
		case "Trigger_RunningMode":
			if (m_State == eState.Skateboard)
			{
				SetState(eState.SkateboardEnd);
			}
			else
			{
				SetState(eState.Running);
			}
			break;
		case "Trigger_Wholepipe":
			break;
		case "Trigger_Halfpipe":
			break;
		case "Trigger_Knocker":
			PipeLaneTrigger(lCollider.name);
			break;
		case "Trigger_DuckDetection":
			// A duck that is nearly over gains 0.1 s when passing under an obstacle, and so does a
			// nearly empty skateboard timer.
			if (IsDucking)
			{
				if (m_DuckingTimer <= 0.15f)
				{
					m_DuckingTimer += 0.1f;
				}
				if (m_SkateboardState && m_SkateboardPickupHandler != null && m_SkateboardPickupHandler.TimeLeft <= 0.15f)
				{
					m_SkateboardPickupHandler.AddTime(0.1f);
				}
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("WatchYourHead", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_DuckObsticle", 1));
				SingletonMonoBehaviour<OutfitPowerManager>.Instance.DuckJumpPower();
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_duckSmallObstacles, 1);
			}
			break;
		case "Trigger_JumpDetection":
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("LookBeforeYouLeap", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_JumpObsticle", 1));
			SingletonMonoBehaviour<OutfitPowerManager>.Instance.DuckJumpPower();
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_jumpSmallObstacles, 1);
			break;
		case "Trigger_Boss":
			break;
		case "Trigger_SideView":
			break;
		case "Trigger_GrindRail":
			break;
		// Tutorial triggers show the text named after the collider without its (Clone) suffix and
		// extend the board by 1 s; the end triggers drop the board or finish the tutorial and
		// reset distance.
		case "Trigger_Tutorial":
			SingletonMonoBehaviour<UI>.Instance.TutorialDisplay(lCollider.name.Replace("(Clone)", string.Empty));
			if (m_SkateboardPickupHandler != null)
			{
				m_SkateboardPickupHandler.ExtraTime(1f);
			}
			if (lCollider.name.StartsWith("Tutorial_SkateboardEnd"))
			{
				LoseSkateboard(true);
			}
			else if (lCollider.name.StartsWith("Tutorial_End"))
			{
				m_TutorialState = false;
				SingletonMonoBehaviour<GameController>.Instance.tutorialComplete = true;
				UISingletonScreen<HUDEndlessPage>.Instance.TutorialComplete();
				SingletonMonoBehaviour<UI>.Instance.ResetValues();
				SingletonMonoBehaviour<MissionManager>.Instance.ToastCurrentProgress();
				SingletonMonoBehaviour<MissionManager>.Instance.StartTimedMission(Mission.EObjectiveType.k_runInSameLane);
				ResetDistance();
			}
			break;
		case "Trigger_EffectsManager":
			lCollider.gameObject.GetComponent<RenderTransition>().TriggerTransition();
			break;
		case "Trigger_ThemeChange":
			TriggerExitTheme();
			break;
		// Tunnel and duck triggers pair by name ending: Enter switches the view on, Exit off.
		case "Trigger_Tunnel":
			if (lCollider.name.EndsWith("Enter"))
			{
				m_RoofTransform = Transform_FindInChildren.FindInChildren(lCollider.transform.parent, "Roof");
				SetTunnelView(true);
			}
			else if (lCollider.name.EndsWith("Exit"))
			{
				SetTunnelView(false);
			}
			break;
		case "Trigger_Duck":
			if (lCollider.name.EndsWith("Enter"))
			{
				if (m_DuckingTimer <= 0.15f)
				{
					m_DuckingTimer += 0.1f;
				}
				SetDuckView(true);
			}
			else if (lCollider.name.EndsWith("Exit"))
			{
				SetDuckView(false);
			}
			break;
		case "Trigger_Action_Jump":
			m_BufferedJumping = true;
			break;
		default:
			lCollider.SendMessage("OnTriggerEnter", lCollider);
			break;
		}
	}

	/// <summary>
	/// Knocker triggers force a lane switch and lock out swipes until it ends. A switch already in
	/// progress is redirected by ForceEarlyLaneSwitch; Random picks a side by whether a random
	/// integer is even.
	/// </summary>
	private void PipeLaneTrigger(string lName)
	{
		MoonBug.Log("PipeLaneTrigger " + lName);
		ClearControlStates();
		m_KnockerActive = true;
		if (lName.EndsWith("Left"))
		{
			if (m_CurrentLaneChangeDirection != 0)
			{
				ForceEarlyLaneSwitch(-1);
			}
			else
			{
				m_BufferedLaneSwitch = -1;
			}
		}
		else if (lName.EndsWith("Right"))
		{
			if (m_CurrentLaneChangeDirection != 0)
			{
				ForceEarlyLaneSwitch(1);
			}
			else
			{
				m_BufferedLaneSwitch = 1;
			}
		}
		else if (lName.EndsWith("Random"))
		{
			m_BufferedLaneSwitch = ((UnityEngine.Random.Range(0, 33518) & 1) == 0) ? 1 : (-1);
		}
	}

	/// <summary>
	/// A reverse direction swaps the lanes and mirrors the timer, so the switch heads back from
	/// where it is; the same direction commits the target lane and queues another switch. The
	/// override starts the lerp at the current point so the character does not jump.
	/// </summary>
	private void ForceEarlyLaneSwitch(int direction)
	{
		MoonBug.Log("ForceEarlyLaneSwitch " + direction);
		if (m_CurrentLaneChangeDirection != direction)
		{
			Vector3 lPreviousLanePosition = m_CurrentLanePosition;
			m_CurrentLanePosition = m_NextLanePosition;
			m_NextLanePosition = lPreviousLanePosition;
			m_LaneSwitchingProgress = SwitchLaneSpeed - m_LaneSwitchingProgress;
		}
		else
		{
			m_CurrentLanePosition = m_NextLanePosition;
			m_BufferedLaneSwitch = direction;
		}
		m_LanePositionOverride = m_InterpolatedLanePosition;
		m_CurrentLaneChangeDirection = direction;
		m_HugoAnimationManager.Stop();
		if (m_CurrentLaneChangeDirection < 0)
		{
			PlayAnimationInstant("SwitchL");
		}
		else
		{
			PlayAnimationInstant("SwitchR");
		}
		switch (AnimationPrefix)
		{
		case eAnimationPrefix.OnFoot:
			m_AudioLaneSwap.PlayClip();
			break;
		case eAnimationPrefix.Board:
			m_AudioSkateboardLaneSwap.PlayClip();
			break;
		case eAnimationPrefix.Grind:
			m_AudioSkateboardGrindLaneSwap.PlayClip();
			break;
		}
		if (AnimationPrefix == eAnimationPrefix.Grind)
		{
			SetSwipeJumping();
		}
		PlayAnimationQueued("Cycle");
	}

	public void TriggerBoss(string name)
	{
	}

	private void TriggerBossCallback()
	{
	}

	/// <summary>
	/// Moving to Running first makes the change to Stopped always run its entry actions, even when
	/// already stopped; the theme exit then plays with a white fade at 1.5 s and a callback at 2 s.
	/// </summary>
	public void TriggerExitTheme()
	{
		SetState(eState.Running);
		SetState(eState.Stopped);
		UISingletonScreen<HUDEndlessPage>.Instance.HideMenu();
		SetCameraState("FollowEndTheme");
		m_RootAnimation.Play();
		Invoke("TriggerExitThemeCallback", 2f);
		Invoke("FadeDelayWhite", 1.5f);
	}

	private void OnThemeChangeComplete()
	{
		SingletonMonoBehaviour<UI>.Instance.FadeScreen(false, Color.white);
	}

	/// <summary>
	/// Records the current distances as the respawn distance, with the point from the collider's
	/// RespawnTriggerTrackView, or the origin when there is none.
	/// </summary>
	private void TriggerRespawn(Collider lCollider)
	{
		m_RespawnDistanceUnscaled = DistanceUnscaled;
		m_RespawnDistanceScaled = Distance;
		if (lCollider != null)
		{
			RespawnTriggerTrackView lRespawnTrigger = lCollider.GetComponent<RespawnTriggerTrackView>();
			m_RespawnPoint = lRespawnTrigger.GetRespawnPoint();
		}
		else
		{
			m_RespawnPoint = Vector3.zero;
		}
	}

	/// <summary>
	/// A negative distance marks that no respawn point is set.
	/// </summary>
	public void ClearRespawnPoint()
	{
		m_RespawnDistanceScaled = (m_RespawnDistanceUnscaled = -1f);
		m_RespawnPoint = new Vector3(-1f, -1f, -1f);
	}

	/// <summary>
	/// Usable only if set, no more than kMaxRespawnDistanceUnscaled behind and still on loaded
	/// track: at 350 with a point at 120, the gap of 230 is too far.
	/// </summary>
	private bool HasRespawnPoint()
	{
		if (m_RespawnDistanceUnscaled < 0f)
		{
			return false;
		}
		if (SingletonMonoBehaviour<HugoController>.Instance.DistanceUnscaled - m_RespawnDistanceUnscaled > kMaxRespawnDistanceUnscaled)
		{
			return false;
		}
		float lTrackStartDistance = SingletonMonoBehaviour<HugoController>.Instance.DistanceUnscaled - SingletonMonoBehaviour<GameController>.Instance.endlessController.FindLengthFromHugoToStartOfActiveTracks();
		if (m_RespawnDistanceUnscaled < lTrackStartDistance)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reloads lane items, clears switches, input and any grind, moves every lane point to the
	/// respawn point and rewinds both distances, so distance earned since then is taken back.
	/// </summary>
	private void SetToRespawnPoint()
	{
		SingletonMonoBehaviour<GameController>.Instance.ResetLaneItemsNextFixedUpdate();
		SingletonMonoBehaviour<TrackParticleMgr>.Instance.StopAllHugoParticles();
		ClearLaneChange();
		ClearControlStates();
		if (m_GrindState)
		{
			UISingletonScreen<HUDEndlessPage>.Instance.GrindEnd();
			GrindStateEnd(true);
		}
		m_InterpolatedLanePosition = (m_NextLanePosition = (m_CurrentLanePosition = m_RespawnPoint));
		m_Distance = m_RespawnDistanceScaled;
		m_DistanceUnscaled = m_RespawnDistanceUnscaled;
		SetInitialPositionAndRotation(m_RespawnPoint, Quaternion.identity);
		SingletonMonoBehaviour<FollowManager>.Instance.ResetMovement();
		if (m_AnimationPrefix == eAnimationPrefix.Grind)
		{
			m_AnimationPrefix = eAnimationPrefix.Board;
		}
		m_HugoAnimationManager.Stop();
		PlayAnimationInstant("Cycle");
	}

	private void FadeDelayBlack()
	{
		SingletonMonoBehaviour<UI>.Instance.FadeScreen(true, Color.black);
	}

	private void FadeDelayWhite()
	{
		SingletonMonoBehaviour<UI>.Instance.FadeScreen(true, Color.white);
	}

	/// <summary>
	/// Turning a view on clears the deferred name first, so only requests made during the view are
	/// restored; turning it off restores that request or the follow camera.
	/// </summary>
	private void SetTunnelView(bool lState)
	{
		if (lState != m_TunnelView)
		{
			if (lState)
			{
				m_CameraName = string.Empty;
				SetCameraState("FollowTunnel");
				m_TunnelView = true;
				if (m_RoofTransform != null)
				{
					m_RoofTransform.gameObject.SetActive(false);
				}
			}
			else
			{
				m_TunnelView = false;
				if (!string.IsNullOrEmpty(m_CameraName))
				{
					SetCameraState(m_CameraName);
				}
				else
				{
					SetCameraState(m_CameraFollow);
				}
				if (m_RoofTransform != null)
				{
					m_RoofTransform.gameObject.SetActive(true);
					m_RoofTransform = null;
				}
			}
		}
	}

	private void SetDuckView(bool lState)
	{
		if (lState != m_DuckView)
		{
			if (lState)
			{
				m_CameraName = string.Empty;
				SetCameraState("FollowDuck");
				m_DuckView = true;
			}
			else
			{
				m_DuckView = false;
				if (!string.IsNullOrEmpty(m_CameraName))
				{
					SetCameraState(m_CameraName);
				}
				else
				{
					SetCameraState(m_CameraFollow);
				}
			}
		}
	}

	/// <summary>
	/// The clip helpers all resolve names through AnimationName.
	/// </summary>
	public void PlayAnimation(string lName)
	{
		m_HugoAnimationManager.PlayAnimation(AnimationName(lName), false);
	}

	public void PlayAnimationInstant(string lName)
	{
		m_HugoAnimationManager.PlayAnimationInstant(AnimationName(lName));
	}

	public void PlayAnimationQueued(string lName)
	{
		m_HugoAnimationManager.PlayAnimation(AnimationManager.ePlayType.CrossFadeQueue, AnimationName(lName));
	}

	public AnimationState GetAnimationState(string lName)
	{
		return m_HugoAnimationManager.GetAnimationState(AnimationName(lName));
	}

	public bool IsAnimationPlaying(string lName)
	{
		return m_HugoAnimationManager.IsPlaying(AnimationName(lName));
	}

	public bool IsAnimationOfTypePlaying(string lName)
	{
		return m_HugoAnimationManager.IsPlayingTypeOf(AnimationName(lName));
	}

	/// <summary>
	/// Clip length in seconds, or 0 when no such clip exists.
	/// </summary>
	public float AnimationTime(string lName)
	{
		string lAnimationName = AnimationName(lName);
		if (m_HugoAnimationManager.m_Animation[lAnimationName] != null)
		{
			return m_HugoAnimationManager.m_Animation[lAnimationName].length;
		}
		return 0f;
	}

	/// <summary>
	/// Builds Prefix_Name, such as Grind_Cycle; RailOnFoot and SpringBoots fall back to the OnFoot
	/// clip when they have none of their own.
	/// </summary>
	private string AnimationName(string lName)
	{
		string lAnimationName = string.Format("{0}_{1}", AnimationPrefix.ToString(), lName);
		switch (AnimationPrefix)
		{
		case eAnimationPrefix.RailOnFoot:
		case eAnimationPrefix.SpringBoots:
			if (!m_HugoAnimationManager.AnimationExists(lAnimationName))
			{
				lAnimationName = string.Format("{0}_{1}", eAnimationPrefix.OnFoot.ToString(), lName);
			}
			break;
		}
		return lAnimationName;
	}

	/// <summary>
	/// Only a real change of board state runs SkateboardState, with a transition.
	/// </summary>
	private void PickupCallback_Skateboard(bool lState)
	{
		if (m_SkateboardState != lState)
		{
			SkateboardState(lState, true);
		}
	}

	private void PickupCollect_Token()
	{
		SingletonMonoBehaviour<WeeklyHuntManager>.Instance.TokenCollected();
		SingletonMonoBehaviour<UI>.Instance.m_Tokens++;
	}

	private void PickupCollect_Skateboard()
	{
		SingletonMonoBehaviour<User>.Instance.IncrementSetting("Boost_Skateboard", 1);
		SingletonMonoBehaviour<UI>.Instance.UpdateValues();
	}

	private void PickupCollect_Magnet()
	{
	}

	private void PickupCollect_Gem()
	{
		SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Gems", 1);
		SingletonMonoBehaviour<UI>.Instance.UpdateValues();
	}

	private void PickupCollect_MysteryBox()
	{
		MysteryBoxesCollected++;
	}

	private void PickupCollect_GiftDice()
	{
		GiftBoxesCollected++;
	}

	private void PickupCollect_LetterPickup()
	{
		SingletonMonoBehaviour<LetterPickupManager>.Instance.LetterCollected();
	}

	/// <summary>
	/// Rocket boost on or off: grinding pauses or resumes, sky coin particles follow after 1 s, and
	/// speed particles return after 1 s if the board's speed power is active when the boost ends.
	/// </summary>
	private void PickupCallback_Rocket(bool lState)
	{
		PauseGrinding(lState);
		TeleportActive(false);
		SpeedParticles(false);
		this.InvokeFF("StartSkyCoinsParticles", 1f, new object[] { lState });
		if (!lState && m_SkateboardState && SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.SpeedBoost))
		{
			this.InvokeFF("SpeedParticles", 1f, new object[] { true });
		}
		SingletonMonoBehaviour<CharacterManager>.Instance.WingSuit(lState);
		SetBoostState(lState ? eBoostState.RocketBoost : eBoostState.None);
		m_SkyCoinJumpState = false;
	}

	public void StartSkyCoinsParticles(bool lState)
	{
		if (lState)
		{
			m_SkyCoinsEmitter.Play();
		}
		else
		{
			m_SkyCoinsEmitter.Stop();
		}
	}

	public void SpeedParticles(bool lState)
	{
		if (lState)
		{
			m_SpeedEmitter.Play();
		}
		else
		{
			m_SpeedEmitter.Stop();
		}
	}

	/// <summary>
	/// The end of a start boost is ignored once a rocket boost has taken over. The peak targets are
	/// written after SetBoostState, replacing the ones it sets.
	/// </summary>
	private void PickupCallback_BoostStart(bool lState)
	{
		if (lState || m_BoostState != eBoostState.RocketBoost)
		{
			PauseGrinding(lState);
			SingletonMonoBehaviour<CharacterManager>.Instance.WingSuit(lState);
			SetBoostState(lState ? eBoostState.StartBoost : eBoostState.None);
			m_StartBoost_TargetVelocity = m_BoostStartPeakVelocity;
			m_StartBoost_CurrentAcceleration = m_BoostStartAcceleration;
			m_StartBoost_CurrentDeceleration = m_BoostStartDeceleration;
			this.InvokeFF("StartSkyCoinsParticles", 1f, new object[] { lState });
			if (m_BoostState == eBoostState.None)
			{
				MoonBug.Log(string.Format("[StartBoost]  Ended at: {0} (Unscaled)", DistanceUnscaled));
			}
		}
	}

	private void PickupCallback_CoinMultiplier(bool lState)
	{
	}

	/// <summary>
	/// Doubles the effective multiplier while on and refreshes the HUD label.
	/// </summary>
	private void PickupCallback_ScoreMultiplier(bool lState)
	{
		m_scoreMultiplierPickupActive = lState;
		UILabel label = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel ScoreMultiplier");
		label.text = "x" + CurrentScoreMultiplier;
	}

	/// <summary>
	/// Coin jump on: slams and ducks are cancelled, the arc starts one unit below the pickup's
	/// parent or at the current height, and the camera is held. Off: the follow or skateboard
	/// camera returns, without transition after a slam, unless a boost owns the camera.
	/// </summary>
	private void PickupCallback_CoinJump(bool lState)
	{
		ClearControlStates();
		m_JumpVelocity = m_GravityScale;
		StopScyllaChase();
		m_CoinJumpState = lState;
		m_CameraDrag = false;
		if (lState)
		{
			m_BufferedDucking = false;
			m_SlammingState = false;
			m_CameraDrag = true;
			PickupManager.PickupHandler lCoinJumpHandler = SingletonMonoBehaviour<PickupManager>.Instance.GetActivePickupHandler(ePickups.CoinJump);
			if (lCoinJumpHandler.ParentObject != null)
			{
				m_CoinJumpStartY = lCoinJumpHandler.ParentObject.m_Transform.position.y - 1f;
			}
			else
			{
				m_CoinJumpStartY = m_HugoPos.y;
			}
			PlayAnimation("JumpAscending");
			SetCameraState("CoinJump");
		}
		else if (m_BoostState == eBoostState.None)
		{
			if (m_State == eState.Running)
			{
				SetCameraState(m_CameraFollow, !m_SlammingState);
			}
			else if (m_State == eState.Skateboard)
			{
				SetCameraState("FollowSkateboard", !m_SlammingState);
			}
		}
	}

	/// <summary>
	/// Spring boots replace the on-foot prefix while the pickup runs.
	/// </summary>
	private void PickupCallback_DoubleJump(bool lState)
	{
		if (lState)
		{
			if (AnimationPrefix == eAnimationPrefix.OnFoot)
			{
				AnimationPrefix = eAnimationPrefix.SpringBoots;
				PlayAnimation("Cycle");
			}
		}
		else if (AnimationPrefix == eAnimationPrefix.SpringBoots)
		{
			AnimationPrefix = eAnimationPrefix.OnFoot;
			PlayAnimation("Cycle");
		}
	}

	private void PickupCallback_Invincibility(bool lState)
	{
	}

	/// <summary>
	/// Stops the loop and forgets it, so Update stops adjusting its volume.
	/// </summary>
	private void MovementAudioStop()
	{
		if (m_MovementAudio != null)
		{
			m_MovementAudio.Stop();
			m_MovementAudio = null;
			m_MovementAudioPoolClip = null;
		}
	}

	private void MovementAudioChange(AudioPoolClip lClip)
	{
		MovementAudioStop();
		m_MovementAudioPoolClip = lClip;
		m_MovementAudio = lClip.PlayClip();
	}

	public void PlayAnimationCurve_ThemeExitBoss(BasicCallback lCallback)
	{
		PlayAnimationCurve(m_ThemeExitBossCurve, 2f, lCallback);
	}

	/// <summary>
	/// Starts the boss section 20 units up; gravity then brings the character down.
	/// </summary>
	public void PlayAnimationCurve_BossIntro()
	{
		SingletonMonoBehaviour<UI>.Instance.FadeScreen(false, Color.black);
		m_HugoPos = Vector3.zero;
		m_HugoPos.y = 20f;
		m_HugoTransform.localPosition = m_HugoPos;
		m_HugoTransform.localRotation = Quaternion.identity;
		SetState(eState.Boss);
	}

	/// <summary>
	/// Entering the Animation state resets its timer and z offset.
	/// </summary>
	public void PlayAnimationCurve(AnimationCurve lCurve, float lTime, BasicCallback lCallback)
	{
		m_CurrentAnimationCurve = lCurve;
		m_CurrentAnimationTime = lTime;
		m_CurrentAnimationCallback = lCallback;
		SetState(eState.Animation);
	}

	/// <summary>
	/// Runs only with the teleport power and on an actual change. Starting needs the board or grind
	/// prefix; it plays the first idle start emitter, brightens the character and hides the model
	/// after 0.05 s. Ending shows the model again with an end emitter if it was hidden, then
	/// restores the colour.
	/// </summary>
	private void TeleportActive(bool lActive)
	{
		if (!SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerActive(eSkateboardPower.Teleport) || m_Teleporting == lActive)
		{
			return;
		}
		Vector3 lEmitterPosition = m_HugoPos;
		lEmitterPosition.x = m_InterpolatedLanePosition.x;
		if (lActive)
		{
			if (AnimationPrefix != eAnimationPrefix.Board && AnimationPrefix != eAnimationPrefix.Grind)
			{
				return;
			}
			m_BobShadow.SetActive(false);
			foreach (ParticleSystem lEmitter in m_TeleportEmitterStart)
			{
				if (lEmitter != null && !lEmitter.isPlaying)
				{
					lEmitter.Stop();
					lEmitter.transform.localPosition = lEmitterPosition;
					lEmitter.Play();
					if (m_AudioTeleport != null)
					{
						m_AudioTeleport.PlayClip();
					}
					break;
				}
			}
			SingletonMonoBehaviour<CharacterManager>.Instance.CharacterAdditiveColour(Color.white);
			Invoke("TeleportStartInvoke", 0.05f);
			m_Teleporting = lActive;
			return;
		}
		CancelInvoke("TeleportStartInvoke");
		if (!m_HugoTransform.gameObject.activeSelf)
		{
			foreach (ParticleSystem lEmitter in m_TeleportEmitterEnd)
			{
				if (lEmitter != null && !lEmitter.isPlaying)
				{
					lEmitter.Stop();
					lEmitter.transform.localPosition = lEmitterPosition;
					lEmitter.Play();
					break;
				}
			}
			m_HugoTransform.gameObject.SetActive(true);
			if (m_OnGround)
			{
				PlayAnimation("Cycle");
			}
			Invoke("TeleportEndtInvoke", 0.05f);
		}
		else
		{
			TeleportEndtInvoke();
		}
		m_Teleporting = lActive;
	}

	private void TeleportStartInvoke()
	{
		m_HugoTransform.gameObject.SetActive(false);
	}

	private void TeleportEndtInvoke()
	{
		SingletonMonoBehaviour<CharacterManager>.Instance.CharacterAdditiveColour(Color.black);
	}

	/// <summary>
	/// In the tutorial the intro chase lasts 1 s.
	/// </summary>
	private void StartIntroScyllaChase()
	{
		StartScyllaChase();
		if (m_TutorialState)
		{
			m_ScyllaCooldownTimer = 1f;
		}
		SingletonMonoBehaviour<Scylla>.Instance.ScyllaStartChase();
	}

	/// <summary>
	/// Chase time is the base time times the outfit power, minus a percentage from the board's
	/// power: 0.5 × 1 − 0.5 × 20 × 0.01 = 0.4 s.
	/// </summary>
	private void StartScyllaChase()
	{
		SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer = true;
		m_ScyllaCooldownTimer = m_ScyllaChaseTime * SingletonMonoBehaviour<OutfitPowerManager>.Instance.ScyllaPower();
		if (m_SkateboardState)
		{
			m_ScyllaCooldownTimer -= m_ScyllaChaseTime * (SingletonMonoBehaviour<OutfitPowerManager>.Instance.SkateboardPowerValue(eSkateboardPower.ScyllaTimer) * 0.01f);
		}
		SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_softHitObstacle, 1);
	}

	private void StopScyllaChase()
	{
		m_ScyllaCooldownTimer = 0f;
		if (SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer)
		{
			SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer = false;
		}
	}

	/// <summary>
	/// Returns true when the hit ends the run or respawns, which happens on foot with the chaser
	/// already following. On foot otherwise it starts a chase; on a board the first hit starts one
	/// and a second within it costs the board. The wingsuit, coin jumps and debug invincibility
	/// skip all of this.
	/// </summary>
	private bool EngageScylla(Collider lCollider)
	{
		if (AnimationPrefix != eAnimationPrefix.Wingsuit && !m_CoinJumpState && !m_DebugInvincible)
		{
			SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_tripOver, 1);
			if (m_SkateboardState)
			{
				if (m_ScyllaCooldownTimer <= 0f)
				{
					StartScyllaChase();
				}
				else
				{
					StopScyllaChase();
					LoseSkateboard(false);
				}
				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_softHitObstacle, 1);
			}
			else
			{
				if (SingletonMonoBehaviour<Scylla>.Instance.BossFollowPlayer)
				{
					if (m_TutorialState)
					{
						if (!HasRespawnPoint())
						{
							TriggerRespawn(null);
						}
						SetToRespawnPoint();
						SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Flash", true);
						SingletonMonoBehaviour<Scylla>.Instance.ScyllaEnd();
					}
					else
					{
						ObstacleHit("Glance", lCollider);
					}
					return true;
				}
				StartScyllaChase();
			}
		}
		return false;
	}

	/// <summary>
	/// Draws the normal jump path in this object's local space.
	/// </summary>
	public void DrawJumpCurveGizmo(float lForwardVelocity, JumpPathData.eJumpType lJumpType, float lTimeStep)
	{
		float lMaxY;
		List<Vector3> lPositions = CalculateApproxLocalJumpPositions(lTimeStep, lForwardVelocity, lJumpType, true, out lMaxY);
		Gizmos.matrix = base.transform.localToWorldMatrix;
		for (int i = 1; i < lPositions.Count; i++)
		{
			Gizmos.DrawLine(lPositions[i - 1], lPositions[i]);
		}
	}

	/// <summary>
	/// Places a tall marker where the given distance will be: current z plus the remaining
	/// distance, so z 100 at distance 40 with target 60 gives z 120.
	/// </summary>
	public void CreateDebugCubeAtDistance(float pDistance, bool pUnscaledDistances)
	{
		float lZ = m_HugoTransform.position.z + (pDistance - ((!pUnscaledDistances) ? Distance : DistanceUnscaled));
		Transform lCube = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
		lCube.position = new Vector3(0f, 0f, lZ);
		lCube.localScale = new Vector3(0.5f, 20f, 0.5f);
	}

	/// <summary>
	/// Adds tokens for the current character, optionally checking unlocks.
	/// </summary>
	public void AddTokens(int lCount, bool lCheckForUnlocks)
	{
		SingletonMonoBehaviour<User>.Instance.IncrementSetting(string.Format("Tokens_{0}", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName), lCount);
		if (lCheckForUnlocks)
		{
			SingletonMonoBehaviour<CharacterManager>.Instance.CheckForTokenUnlocks();
		}
	}
}
