/*
 * Builds and queries a ball path made of a launch parabola, then bounce parabolas, then an
 * optional final roll, with x–z as the ground plane and y up. Generate must run before any query.
 * It clears old results and adds the flight from StartPosition to the target. It then passes one
 * BounceInfo through ProcessBounce again and again, adding a parabola each pass until the bounce
 * count passes MaxBounces or the bounce height falls under 0.01, when a rolling segment ends the
 * path. Each segment adds its length to Duration, and the queries turn a time into a position, or
 * a z value into a time, by walking the segments in order and summing their durations.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BallTrajectory : MonoBehaviour {
	public Transform TargetTransform;
	public Vector3 StartPosition;
	public Vector3 TargetPosition;
	public float Velocity;
	public float Gravity;
	public Vector2 Input;
	public float Restitution;
	public float BallRadius;
	public float CurveStrength;
	public float RollDeceleration; 
	public bool	 SwingBall;
	public float DegreesPerSideSpin;
	public float FirstBounceAngle;

	public float Duration {
		get;
		set;
	}

	public List<Parabola> Parabolas {
		get;
		set;
	}

	public Rolling RollingSegment {
		get;
		set;
	}

	public int MaxBounces;

	public class Parabola {

		public Vector3 OriginPos;
		public Vector3 TargetPos;
		public float Duration;
		public float InitialVelocity;
		public float Gravity;
		public float CurveStrength;
		public Vector2 Tangent;

		public Parabola( Vector3 originPosition, Vector3 targetLocation, float duration, float initialVelocity, float gravity, float curveStrength ) {
			OriginPos = originPosition;
			TargetPos = targetLocation;
			Duration = duration;
			InitialVelocity = initialVelocity;
			Gravity = gravity;
			CurveStrength = curveStrength;

			Vector2 originPos = new Vector2(OriginPos.x,OriginPos.z);
			Vector2 nextBouncePos = new Vector2(TargetPos.x,TargetPos.z);

			Vector2 direction = nextBouncePos - originPos;
			direction.Normalize();

			// Tangent is the flight direction turned a quarter turn in the x–z plane: heading +z,
			// (0,1), gives (1,0), which is +x. When origin and target share x and z, Normalize
			// leaves a zero vector and the flight gets no sideways bow.
			Tangent.x = direction.y;
			Tangent.y = -direction.x;
		}
	};

	public class Rolling {
		public Vector3 OriginPos;
		public Vector3 TargetPos;
		public Vector3 InitialVelocity;
		public float Duration;

		public Rolling( Vector3 originPosition, Vector3 targetLocation, float duration, float initialSpeed) {
			OriginPos = originPosition;
			TargetPos = targetLocation;
			// The velocity points straight from origin to target. GetPositionAt slows it linearly
			// to zero over Duration, so the distance covered is speed × Duration / 2.
			InitialVelocity = ( targetLocation - originPosition ).normalized * initialSpeed;
			Duration = duration;
		}
	};

	/// <summary>
	/// Carries the state from one ground contact to the next; ProcessBounce overwrites the same
	/// instance on each pass and returns it.
	/// </summary>
	public class BounceInfo {
		public int BounceNumber;
		public Vector3 OriginPos;
		public Vector2 Direction;
		public Vector3 NextBouncePos;
		public float StartVerticalVelocity;
		public float FinalVerticalVelocity;
		public float GroundVelocity;
		public float Height;
		public float Time;
		public BounceInfo( int  bounceNumber, Vector3 originPosition, Vector3 nextBouncePos, Vector2 direction, float startVerticalVelocity, float finalVerticalVelocity, float groundVelocity, float height, float time ) {
			BounceNumber = bounceNumber;
			OriginPos = originPosition;
			Direction = direction;
			NextBouncePos = nextBouncePos;
			StartVerticalVelocity = startVerticalVelocity;
			FinalVerticalVelocity = finalVerticalVelocity;
			GroundVelocity = groundVelocity;
			Height = height;
		}
	}

	public bool IsValid() {
		return true;
	}

	/// <summary>
	/// Sums the parabola durations, which is the time the roll starts; with no rolling segment it
	/// returns 0.
	/// </summary>
	public float GetTimeAtLastBounce() {
		if (RollingSegment != null) {
			int numParabolas = Parabolas.Count;
			if (numParabolas>0) {
				int i;
				float time = 0;
				for (i=0;i<numParabolas;i++) {
					time += Parabolas[i].Duration;
				}
				return time;
			}
		}
		return 0;
	}

	/// <summary>
	/// Only times strictly later than the last landing count as rolling, and the result is false
	/// whenever there is no rolling segment.
	/// </summary>
	public bool InRollingSegmentAtTime( float time ) {
		if (RollingSegment != null) {
			return time>GetTimeAtLastBounce();
		}
		return false;
	}

	public float GetFirstBounceTime() {
		if (Parabolas.Count>0) {
			var p = Parabolas[0];
			return p.Duration;
		}
		return 0;
	}

	/// <summary>
	/// After Generate the first flight always exists, because AddInitialSegment adds it
	/// unconditionally.
	/// </summary>
	public Vector3 GetFirstBouncePosition() {
		Vector3 retPos;
		if (Parabolas.Count>0) {
			var p = Parabolas[0];
			retPos.x = p.TargetPos.x;
			retPos.y = p.TargetPos.y;
			retPos.z = p.TargetPos.z;
		} else {
			return RollingSegment.OriginPos;
		}
		return retPos;
	}

	/// <summary>
	/// The roll starts at the last landing; without a roll, the last parabola's target is used.
	/// </summary>
	public Vector3 GetLastBouncePosition() {
		if (RollingSegment != null) {
			return RollingSegment.OriginPos;
		}
		return FinalPosition();
	}

	public Vector3 FinalPosition() {
		Vector3 pos;
		if ( Parabolas.Count > 0 ) {
			var parab = Parabolas[Parabolas.Count-1];
			pos.x = parab.TargetPos.x;
			pos.y = parab.TargetPos.y;
			pos.z = parab.TargetPos.z;
		} else {
			pos.x = 0;
			pos.y = 0;
			pos.z = 0;
		}
		return pos;
	}

	/// <summary>
	/// Samples the path every 0.01 s through the given matrix and returns the first sample time at
	/// or after the transformed z is crossed, so the answer can be up to 0.01 s late; returns -1 if
	/// z is never crossed before Duration.
	/// </summary>
	public float GetTimeAtZ(float z,Matrix4x4 space) {
		float time = 0;
		float interval = 0.01f;
		Vector3 pos0 = StartPosition;
		pos0 = space.MultiplyPoint(pos0);
		while (time<Duration) {
			time += interval;
			// Clamping puts the last sample exactly on Duration, so the end point is still tested.
			if (time>Duration) {
				time = Duration;
			}
			Vector3 pos1 = GetPositionAt(time);
			pos1 = space.MultiplyPoint(pos1);
			if ( (pos1.z>=z && pos0.z<z) || (pos1.z<=z && pos0.z>z)) {
				return time;
			}
			pos0 = pos1;
		}
		return -1;
	}

	public bool GetPositionAtZ(float z, out Vector3 position) {
		// Uses the exact, unsampled segment search in world space.
		float time = GetTimeAtZ(z);
		if (time>=0) {
			position = GetPositionAt(time);
			return true;
		}
		position = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Finds the segment whose z range brackets z, solves for the time inside it and adds the
	/// durations of all earlier segments.
	/// </summary>
	public float GetTimeAtZ(float z) {
		float totalTime = 0;
		for (int i=0;i<Parabolas.Count;i++) {
			var parabola = Parabolas[i];
			Vector3 startPos = parabola.OriginPos;
			Vector3 nextPos = parabola.TargetPos;
			// bracket
			float z0 = startPos.z;
			float z1 = nextPos.z;
			// The start is excluded and the end included, so a z equal to a shared landing point
			// belongs to the earlier segment.
			if ((z0<z && z1>=z) || (z0>z && z1<=z)) {
				// lerp
				float lerpValue = (z-z0)/(z1-z0);
				// Time is taken in proportion to the z covered, since GetPositionAt moves z
				// linearly over a parabola apart from the curve offset. Example: z0 0, z1 10, z 4
				// and Duration 1.5 give 0.6 s.
				float time = parabola.Duration*lerpValue;
				totalTime += time;
				return totalTime;
			}
			totalTime += parabola.Duration;
		}

		// maybe rolling...
		var rolling = RollingSegment;
		Vector3 rStartPos = rolling.OriginPos;
		Vector3 rNextPos = rolling.TargetPos;
		Vector3 rInitVelocity = rolling.InitialVelocity;

		float rz0 = rStartPos.z;
		float rz1 = rNextPos.z;
		float rvz = rInitVelocity.z;

		// bracket
		if ((rz0<z && rz1>=z) || (rz0>z && rz1<=z)) {
			// The roll's z follows rz0 + rvz·t + ½·az·t², where az brings rvz to zero at the
			// roll's end. Solving for z gives two roots, and the earlier one is the crossing
			// before the turn-around point.
			float az = -rvz / RollingSegment.Duration;
			float aa = 0.5f*az;
			float bb = rvz;
			float cc = rz0-z;
			float t0 = (-bb+Mathf.Sqrt(bb*bb-4*aa*cc))/(2*aa);
			float t1 = (-bb-Mathf.Sqrt(bb*bb-4*aa*cc))/(2*aa);
			float t = Mathf.Min(t0,t1);
			totalTime += t;
			return totalTime;
		}
		return -1;
	}

	/// <summary>
	/// Same search as GetTimeAtZ, except the segment endpoints are moved into the matrix's space
	/// before bracketing.
	/// </summary>
	public float GetTimeAtLocalZ(float z,Matrix4x4 worldToLocalMatrix) {
		float totalTime = 0;
		for (int i=0;i<Parabolas.Count;i++) {
			var parabola = Parabolas[i];
			Vector3 startPos = worldToLocalMatrix.MultiplyPoint(parabola.OriginPos);
			Vector3 nextPos = worldToLocalMatrix.MultiplyPoint(parabola.TargetPos);
			// bracket
			float z0 = startPos.z;
			float z1 = nextPos.z;
			if ((z0<z && z1>=z) || (z0>z && z1<=z)) {
				// lerp
				float lerpValue = (z-z0)/(z1-z0);
				float time = parabola.Duration*lerpValue;
				totalTime += time;
				return totalTime;
			}
			totalTime += parabola.Duration;
		}

		// maybe rolling...
		var rolling = RollingSegment;
		Vector3 rStartPos = worldToLocalMatrix.MultiplyPoint(rolling.OriginPos);
		Vector3 rNextPos = worldToLocalMatrix.MultiplyPoint(rolling.TargetPos);
		// MultiplyVector ignores the matrix's translation, which suits a velocity.
		Vector3 rInitVelocity = worldToLocalMatrix.MultiplyVector(rolling.InitialVelocity);

		float rz0 = rStartPos.z;
		float rz1 = rNextPos.z;
		float rvz = rInitVelocity.z;

		// bracket
		if ((rz0<z && rz1>=z) || (rz0>z && rz1<=z)) {
			float az = -rvz / RollingSegment.Duration;
			float aa = 0.5f*az;
			float bb = rvz;
			float cc = rz0-z;
			float t0 = (-bb+Mathf.Sqrt(bb*bb-4*aa*cc))/(2*aa);
			float t1 = (-bb-Mathf.Sqrt(bb*bb-4*aa*cc))/(2*aa);
			float t = Mathf.Min(t0,t1);
			totalTime += t;
			return totalTime;
		}
		return -1;
	}

	public Vector3 GetPositionAtEnd() {
		return GetPositionAt(Duration);
	}

	/// <summary>
	/// Times past Duration are clamped to the end.
	/// </summary>
	public Vector3 GetPositionAt(float time) {
		if (time>Duration) {
			time = Duration;
		}
		Vector3 pos;
		int n = Parabolas.Count;
		if ( n>0 ) {
			// Find the parabola at the time
			float pTotalDuration = 0;
			int p;
			for (p = 0; p < n; p++) {
				// Picks the first parabola whose cumulative end lies strictly after the given
				// time, so a time exactly on a landing starts the next segment at its zero.
				if (pTotalDuration + Parabolas[p].Duration > time) {
					break;
				}
				pTotalDuration += Parabolas[p].Duration;
			}

			if (p<n) {
				// parabola
				var parab = Parabolas[p];

				// calculate p at time
				time -= pTotalDuration;
				float lerpValue = time/parab.Duration;
				// Height uses the component's Gravity field rather than the Gravity stored on the
				// parabola.
				float vertical = parab.InitialVelocity * time - 0.5f * Gravity * time * time + parab.OriginPos.y;

				// lerp the x,z
				pos.x = parab.OriginPos.x + ( parab.TargetPos.x - parab.OriginPos.x) * lerpValue;
				pos.y = vertical;
				pos.z = parab.OriginPos.z + (parab.TargetPos.z - parab.OriginPos.z) * lerpValue;

				// curve
				float curveAmount = parab.CurveStrength*lerpValue-parab.CurveStrength*lerpValue*lerpValue;
				pos.x += parab.Tangent.x*curveAmount;
				pos.z += parab.Tangent.y*curveAmount;
			} else if (RollingSegment!=null) {
				time -= pTotalDuration;
				// in the rolling segment
				Vector3 accel = -RollingSegment.InitialVelocity / RollingSegment.Duration;
				float time2 = time*time;
				float dx = RollingSegment.InitialVelocity.x * time + 0.5f * accel.x * time2;
				float dz = RollingSegment.InitialVelocity.z * time + 0.5f * accel.z * time2;
				pos.x = RollingSegment.OriginPos.x + dx;
				pos.y = RollingSegment.OriginPos.y;
				pos.z = RollingSegment.OriginPos.z + dz;
			} else {
				// Reached only with no roll and time equal to Duration: the result is the last
				// landing in x and z, with y set to 0 rather than the target height.
				pos.x = Parabolas[n-1].TargetPos.x;
				pos.y = 0;
				pos.z = Parabolas[n-1].TargetPos.z;
			}
		} else {
			pos.x = 0;
			pos.y = 0;
			pos.z = 0;
		}
		return pos;
	}

	//--- physics
	private float CalcTime(float distance, float velocity) {
		return distance / velocity;
	}

	/// <summary>
	/// Finds the launch vertical speed that ends the flight distance lower after the given time,
	/// from y0 + v·t − ½·a·t² = y0 − distance. Example: a 9.8, t 1 and distance 0.5 give 4.4.
	/// </summary>
	private float CalcInitialVelocity(float acceleration, float time, float distance) {
		return acceleration * time / 2 - distance / time;
	}

	private float CalcFinalVelocity(float velocity, float acceleration, float time) {
		return velocity - acceleration * time;
	}

	/// <summary>
	/// Reverses the vertical speed and scales it: −5.4 with coefficient 0.5 becomes 2.7 upward.
	/// </summary>
	private float CalcStaticCollisionVelocity(float velocity, float coefficient) {
		return coefficient * velocity * -1;
	}

	/// <summary>
	/// Time to rise and fall back to the same height, e.g. 2·2.7/9.8 ≈ 0.55 s.
	/// </summary>
	private float CalcFlightTime(float initialVelocity, float acceleration) {
		return 2.0f * initialVelocity / acceleration;
	}

	/// <summary>
	/// Apex height above the launch point, e.g. 2.7²/19.6 ≈ 0.37.
	/// </summary>
	private float CalcFlightHeight(float initialVelocity, float acceleration) {
		return initialVelocity * initialVelocity / (2.0f * acceleration);
	}

	/// <summary>
	/// The time is positive only when the acceleration has the same sign as the speed change.
	/// </summary>
	private float CalcTimeToVelocity(float initialVelocity, float finalVelocity, float acceleration) {
		return (finalVelocity - initialVelocity) / acceleration;
	}

	private float CalcDistance( float initialVelocity, float finalVelocity, float time ) {
		float averageVelocity = ( initialVelocity + finalVelocity ) * 0.5f;
		return averageVelocity * time;
	}

	private float GetEndTime() {
		return Duration;
	}

	private void AddParabola( Vector3 originPosition, Vector3 targetLocation, float duration, float initialVelocity, float gravity, float curve) {
		Parabolas.Add ( new Parabola ( originPosition, targetLocation, duration, initialVelocity, gravity, curve ) );
		Duration += duration;
	}

	BounceInfo AddInitialSegment() {
		BounceInfo bounceInfo = null;
		Vector2 origin;
		Vector2 target;
		Vector3 destination;

		// A set TargetTransform takes precedence over TargetPosition.
		if ( TargetTransform ) {
			target.x = TargetTransform.position.x;
			target.y = TargetTransform.position.z;
			destination = TargetTransform.position;
		} else {
			target.x = TargetPosition.x;
			target.y = TargetPosition.z;
			destination = TargetPosition;
		}

		origin.x = StartPosition.x;
		origin.y = StartPosition.z;

		// make the destination come out of the ground a touch so final bounce works
		destination.y += BallRadius;

		// calc the ball trajectory from the hold point to the target
		float distance = Vector2.Distance ( origin, target );
		// Flight time comes from horizontal distance only: 20 m at Velocity 20 gives 1 s.
		float flightTime = CalcTime ( distance, Velocity );

		float deltaY = StartPosition.y-destination.y;
		float initialVelocity = CalcInitialVelocity ( Gravity, flightTime, deltaY);

		AddParabola ( StartPosition, destination, flightTime, initialVelocity, Gravity, CurveStrength );

		// calc incoming velocity for first bounce
		float finalVelocity = CalcFinalVelocity ( initialVelocity,Gravity, flightTime );
		Vector2 direction = target - origin;
		direction.Normalize ( );

		// Apex of the first flight in world y.
		float height = CalcFlightHeight ( initialVelocity, Gravity );
		height += StartPosition.y;

		// Bounce number 0 marks the first landing, the only one at which ProcessBounce applies
		// FirstBounceAngle.
		bounceInfo = new BounceInfo ( 0, StartPosition, destination, direction, initialVelocity, finalVelocity, Velocity, height, flightTime );
		return bounceInfo;
	}

	/// <summary>
	/// Rotates counterclockwise by an angle in radians.
	/// </summary>
	Vector2 rotateByAngle(Vector2 v, float angle) {
		var cosTheta = Mathf.Cos(angle);
		var sinTheta = Mathf.Sin(angle);
		var x = cosTheta*v.x-sinTheta*v.y;
		var y = sinTheta*v.x+cosTheta*v.y;
		v.x = x;
		v.y = y;
		return v;
	}

	BounceInfo ProcessBounce( BounceInfo bounceInfo) {
		if (bounceInfo==null) {
			return null;
		}
		// The new flight starts where the previous one landed.
		bounceInfo.OriginPos = bounceInfo.NextBouncePos;

		float restitution = 1;

		float initialSpeed = CalcStaticCollisionVelocity(bounceInfo.FinalVerticalVelocity, Restitution);
		initialSpeed *= restitution;
		
		float flightTime = CalcFlightTime ( initialSpeed, Gravity);
		float height = CalcFlightHeight ( initialSpeed, Gravity );

		// calc sidespin
		float angle = 0;
		// Only the first landing turns the path, by FirstBounceAngle degrees about the vertical
		// axis.
		if (bounceInfo.BounceNumber==0) {
			angle = FirstBounceAngle;
		}

		// work out new direction

		Vector2 trajectory = bounceInfo.Direction;
		Vector3 tr0 = new Vector3(trajectory.x,0,trajectory.y);
		tr0 = Quaternion.AngleAxis(angle,Vector3.up)*tr0;
		trajectory = new Vector2(tr0.x,tr0.z);

		// The direction stays unit length through the rotation, so ground speed carries over
		// unchanged; only the vertical speed is scaled down by Restitution.
		float xSpeed = trajectory.x * bounceInfo.GroundVelocity;
		float ySpeed = trajectory.y * bounceInfo.GroundVelocity;

		xSpeed *= restitution;
		ySpeed *= restitution;

		// work out new bounce position
		float xDelta = xSpeed * flightTime;
		float yDelta = ySpeed * flightTime;
	
		// Bounce points keep the height of the raised first target, where each flight lands again.
		Vector3 newBouncePos = new Vector3(bounceInfo.OriginPos.x+xDelta,bounceInfo.OriginPos.y,bounceInfo.OriginPos.z+yDelta);
		Vector2 velocity = new Vector2 ( xSpeed, ySpeed );

		// BounceNumber goes from 0 to 1 on the first call, and AddBounceSegment compares the new
		// value with MaxBounces.
		bounceInfo.BounceNumber++;
		bounceInfo.Direction = trajectory;
		bounceInfo.NextBouncePos = newBouncePos;
		bounceInfo.StartVerticalVelocity = initialSpeed;
		bounceInfo.FinalVerticalVelocity = CalcFinalVelocity ( initialSpeed, Gravity, flightTime );
		bounceInfo.GroundVelocity = velocity.magnitude;
		bounceInfo.Height = height;
		bounceInfo.Time = flightTime;
		return bounceInfo;
	}

	void AddRollingSegment(BounceInfo bounceInfo) {
		float initialSpeed = bounceInfo.GroundVelocity;

		float finalSpeed = 0; // final
		// Duration is positive only when RollDeceleration is negative: speed 4 and −2 give 2 s and
		// a 4 m roll.
		float duration = CalcTimeToVelocity (initialSpeed, finalSpeed, RollDeceleration);
		Vector2 direction = bounceInfo.Direction;
		float distance = CalcDistance( initialSpeed, finalSpeed, duration );

		Vector2 moveSegment = direction * distance;

		// Work out the final position
		Vector3 finalPosition = new Vector3(bounceInfo.OriginPos.x+moveSegment.x, bounceInfo.OriginPos.y, bounceInfo.OriginPos.z+moveSegment.y);
		RollingSegment = new Rolling( bounceInfo.OriginPos, finalPosition, duration, initialSpeed );
		Duration += duration;
	}

	BounceInfo AddBounceSegment(BounceInfo bounceInfo) {
		var nextInfo = ProcessBounce( bounceInfo );
		if (nextInfo!=null) {
			bool rolling = false;
			float heightError = 0.01f;
			// With MaxBounces 3, bounces 1 to 3 become parabolas and the fourth call switches to
			// rolling, or an earlier call if a bounce would rise less than 0.01.
			rolling = nextInfo.BounceNumber>MaxBounces || nextInfo.Height<heightError;
			if (!rolling) {
				AddParabola ( nextInfo.OriginPos, nextInfo.NextBouncePos,
					nextInfo.Time, nextInfo.StartVerticalVelocity, Gravity, 0 );
			} else {
				AddRollingSegment(nextInfo);
				// Returning null ends the loop in Generate.
				nextInfo = null;
			}
		}
		return nextInfo;
	}

	public void Generate() {
		// Clears earlier results so a rebuild starts from nothing; Duration is reset below.
		Parabolas = null;
		RollingSegment = null;
		if ( IsValid () ) {
			Parabolas = new List<Parabola> ();
			if ( Parabolas != null ) {
				Duration = 0;
				BounceInfo bounceInfo;
				bounceInfo = AddInitialSegment ();
				// Bounce segments
				while ( bounceInfo != null ) {
					bounceInfo = AddBounceSegment ( bounceInfo );
				}
			}
		}
	}

	/// <summary>
	/// Steps back from the first landing in 0.01 s steps and returns the latest time in the first
	/// flight at which y is above height, or -1 if no time down to 0 qualifies.
	/// </summary>
	public float GetTimeForCatchableHeight(float height) {
		// backwards!
		float time = GetFirstBounceTime();
		float deltaTime = 0.01f;
		while (time>0) {
			var pos = GetPositionAt(time);
			if (pos.y>height) {
				return time;
			}
			time -= deltaTime;
		}
		return -1;
	}
	
};
