using UnityEngine;

/// <summary>
/// Follows a position along a chain of spline lanes, moving on through end connections.
/// </summary>
public class TrackLane
{
	public float							lanePosition;
	public float							laneStartingPosition;

	public TrackRefSpline					nextLane;

	public float							nextLaneStartingPosition;

	private TrackRefSpline					_lane;
 	private ICurvyBaked						_laneBaked;

	/// <summary>
	/// Setting the lane also looks up its cached baked spline, which all position queries use.
	/// </summary>
	public TrackRefSpline lane
	{
		get { return this._lane; }
		set
		{
			if(this._lane != value)
			{
				this._lane = value;
				if(this._lane != null)
				{
					this._laneBaked = this._lane.owner.owner.GetCachedSpline(this._lane) as ICurvyBaked;
				}
				else
				{
					this._laneBaked = null;
				}
			}
		}
	}

	public ICurvyBaked laneBaked
	{
		get { return this._laneBaked;}
	}

	/// <summary>
	/// Moves by a distance in world units; overflow past the lane end carries into the connected
	/// lane recursively.
	/// </summary>
	public void AdvancePosition(float distance)
	{
		float fLaneDistance = this.laneBaked.TFToDistance(this.lanePosition);

		// Check if distance exceeds the current lane distance
		if (fLaneDistance + distance > this.lane.Length)
		{
			// Do we have a next lane unattached?
			if (this.nextLane == null)
			{
				// Try get the next lane
				this.GetConnectedLane();
			}

			// Do we have a next lane?
			if (this.nextLane != null)
			{
				// Advance going into the next lane
				distance -= (this.lane.Length - fLaneDistance);
				this.lane = this.nextLane;
				this.lanePosition = this.nextLaneStartingPosition;
				this.nextLane = null;

				AdvancePosition(distance);
			}
			else
			{
				// no lane - need to clamp at the end of this one
				this.lanePosition = 1f;
				return;
			}
		}
		else
		{
			// Advance position normally within this lane
			fLaneDistance += distance;
			this.lanePosition = this.laneBaked.DistanceToTF(fLaneDistance);
		}
	}

	/// <summary>
	/// Update the closest lane position to a 3D point in model space.
	/// </summary>
	public void UpdateClosestPosition(Vector3 position)
	{
		if (this.lane != null && this.lane.IsInitialized)
		{
			// Try get the current lane's attached lane if its not done already
			if(this.nextLane == null || this.nextLane == this.lane)
				this.GetConnectedLane();

			this.lanePosition = this.FindClosestLanePosition(position);

			// move onto next block?
			if (this.lanePosition > 1f)
			{
				this.lane = this.nextLane;
				this.lanePosition -= 1.0f;
				this.lanePosition += this.nextLaneStartingPosition;
				this.GetConnectedLane();
			}
		}
	}
	
	/// <summary>
	/// Gets the lane world position.
	/// </summary>
	/// <returns>World position.</returns>
	public Vector3 GetPosition(float lookAhead = 0f)
	{
		if (!this.lane.IsInitialized)
		{
			this.lane.RefreshImmediately();
		}

		// Look-ahead is converted to TF by this lane's length, e.g. 5 units on a 100-unit lane
		// adds 0.05.
		float tf = this.lanePosition + (lookAhead / this.lane.Length);

		// Check if distance exceeds the current lane distance and get connecting lane
		if (tf > 1f)
		{
			// Do we have a next lane unattached?
			if (this.nextLane == null)
			{
				// Try get the next lane
				this.GetConnectedLane();
			}

			// Do we have a next lane?
			if (this.nextLane != null)
			{
				// Get the position
				tf -= 1.0f;
				// Rescales the overflow to the next lane's length before offsetting by its start
				// TF.
				tf *= this.lane.Length / this.nextLane.Length;

				// This interpolates the next lane's baked spline with the next lane's TF.
				return ((ICurvyBaked) this.nextLane.owner.owner.GetCachedSpline(this.nextLane)).Interpolate(tf + this.nextLaneStartingPosition);
			}
			else
			{
				tf = 1f;
			}
		}

		return this.laneBaked.Interpolate(tf);
	}
	
	/// <summary>
	/// Gets the lane direction.
	/// </summary>
	/// <returns>Direction.</returns>
	public Vector3 GetTangent()
	{
		if (this.lane != null)
		{
			return this.laneBaked.GetTangentFast(this.lanePosition);
		}

		return Vector3.zero;
	}
	
	/// <summary>
	/// Gets the lane orientation.
	/// </summary>
	/// <returns>Orientation.</returns>
	public Quaternion GetOrientation()
	{
		if (this.lane != null)
		{
			return this.laneBaked.GetOrientationFast(this.lanePosition);
		}

		return Quaternion.identity;
	}

	/// <summary>
	/// Gets the TrackBase for this lane.
	/// </summary>
	/// <returns>The track.</returns>
	public TrackBase GetTrack()
	{
		return this.lane.owner.owner;
	}

	/// <summary>
	/// Gets the TrackNode for this lane.
	/// </summary>
	/// <returns>The track node.</returns>
	public TrackNode GetTrackNode()
	{
		return this.lane.owner.owner.parentNode;
	}

	/// <summary>
	/// Gets any lane connected to the end of the current lane
	/// </summary>
	private void GetConnectedLane()
	{
        if (this.lane.ControlPoints != null && this.lane.ControlPoints.Count > 0)
        {
            CurvySplineSegment segment = this.lane.ControlPoints[this.lane.ControlPoints.Count - 1];
            CurvyConnection conn = segment.Connection;
            if (conn != null)
            {
                CurvySplineSegment connected = conn.Other;
                this.nextLane = connected.Spline as TrackRefSpline;
                this.nextLaneStartingPosition = this.nextLane.SegmentToTF(connected);
            }
        }
	}


	/// <summary>
	/// Returns the closest position in this block to the passed in position.
	/// </summary>
	/// <returns>The closest position.</returns>
	/// <param name="position">Position.</param>
	private float FindClosestLanePosition(Vector3 position)
	{
		float posCurrentTF = this.laneBaked.GetNearestPointTFCatmulRom(position);
		if (this.nextLane == null)
		{
			return posCurrentTF;
		}

		// if the current block is already overlapping onto us, it must be closest
		if (this.nextLaneStartingPosition > 0f && posCurrentTF < 1f)
		{
			return posCurrentTF;
		}

		if (this.nextLane.IsInitialized == false)
		{
			this.nextLane.RefreshImmediately();
		}

		ICurvyBaked nextLaneBaked = (ICurvyBaked) this.nextLane.owner.owner.GetCachedSpline(this.nextLane);
		float posNextTF = nextLaneBaked.GetNearestPointTFCatmulRom(position);
		
		Vector3 posCurrent = this.laneBaked.InterpolateFast(posCurrentTF);
		Vector3 posNext = this.nextLane.InterpolateFast(posNextTF);
		
		// Squared distances suffice for comparing.
		float distCurrent = ( posCurrent - position ).sqrMagnitude;
		float distNext = ( posNext - position ).sqrMagnitude;
		
		if (distCurrent < distNext)
		{
			return posCurrentTF;
		}
		
		return 1f + posNextTF;
	}
}
