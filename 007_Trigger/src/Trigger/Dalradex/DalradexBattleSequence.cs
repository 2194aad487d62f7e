/*
 * Plays a scripted space battle: each VehicleCurve turns the descendants of one child transform
 * into a Catmull-Rom path and flies a ship prefab along it. A caller passes the sequence time to
 * UpdateBattleSequence each step. Each curve receives that time offset by its StartTime and
 * creates its ship on first use. On a non-looping curve, the end event from its CurveFollower sets
 * EndTime and removes the ship. Editor_Populate builds the curve array from this object's
 * children, and OnDrawGizmos keeps the curves measured while editing.
 */
using UnityEngine;
using System.Collections.Generic;
using Trigger.Curves;

namespace Trigger.Dalradex
{
    [ExecuteInEditMode]
	public class DalradexBattleSequence : MonoBehaviour
	{
        public float StartTime;
        /// <summary>
        /// Zero while any curve is still running; after that, each UpdateBattleSequence call sets
        /// it to the time passed in. Reset and Editor_Stop clear it.
        /// </summary>
        public float EndTime { get; private set; }
        public Transform ShipContainer;
        public GameObject RebelDefaultPrefab;
        public GameObject ImperialDefaultPrefab;

        public bool Editor_Running { get; set; }
        public float Editor_Time { get; set; }

        /// <summary>
        /// Passed to every curve's CatmullRom in VehicleCurve.Rebuild, so a change takes effect
        /// only on the next rebuild.
        /// </summary>
        public double Epsilon = 0.001;
        private double Editor_LastUpdateTime;

        public VehicleCurve[] VehicleCurves;

        public bool Draw;
        
        public void OnEnable()
        {
        }

        public void OnDisable()
        {
            foreach (var vehicleCurve in VehicleCurves)
            {
                vehicleCurve.DestroyVehicleView();
            }
        }

        public void UpdateBattleSequence(float sequenceTime)
        {
            foreach (var vehicleCurve in VehicleCurves)
            {
                // Each curve runs on its own clock: with sequenceTime 5 and StartTime 3, the curve
                // moves with time 2. Curves that haven't started (negative time) or have already
                // ended (EndTime above 0) are skipped.
                var vehicleTime = sequenceTime - vehicleCurve.StartTime;
                if (vehicleTime < 0 || vehicleCurve.EndTime > 0)
                    continue;
                
                vehicleCurve.Move(vehicleTime);
            }

            if (IsSequenceFinished())
            {
                EndTime = sequenceTime;
            }
        }

        /// <summary>
        /// Curves with no ControlPointContainer, such as those Editor_Populate makes for inactive
        /// children, are ignored, so they never hold the sequence open; an empty array counts as
        /// finished.
        /// </summary>
        public bool IsSequenceFinished()
        {
            foreach (var vehicleCurve in VehicleCurves)
            {
                if (vehicleCurve.ControlPointContainer != null && vehicleCurve.EndTime <= 0)
                    return false;
            }

            return true;
        }

        public void Reset()
        {
            EndTime = 0f;

            foreach (var vehicleCurve in VehicleCurves)
            {
                vehicleCurve.ResetVehicle();
            }
           
        }

        public void Editor_Populate()
        {
			// The array is one shorter than the child count because the first child is skipped.
			// Inactive children get a curve with no control point container.
			VehicleCurves = new VehicleCurve[transform.childCount-1];

			// Create a new curve group object for each child transform
			// Assign the new curve group's control point container
			// Rebuild and Recreate the vehicle view
			int childId = -2;
			// Need to skip first entry because it is 'DalradexRuntimSequence'!
			foreach (Transform childTransform in transform)
			{
				childId++;
				if (childId == -1)
					continue;
				
				if (!childTransform.gameObject.activeInHierarchy)
				{
					// The placeholder keeps indices in child order; with no container it is
					// skipped when drawing and when checking for the end.
					VehicleCurves[childId] = new VehicleCurve();
					continue;
				}
				
				var curveGroup = new VehicleCurve();
				curveGroup.ControlPointContainer = childTransform;
				// Curves start one time unit apart in child order: the curve in slot 2 starts at
				// sequence time 2.
				curveGroup.StartTime = childId;
				curveGroup.Rebuild();
				VehicleCurves[childId] = curveGroup;
			}
		}

        public void Editor_Clear()
        {
            foreach (var vehicleCurve in VehicleCurves)
            {
                vehicleCurve.Editor_DestroyVehicleView(false);
            }

            VehicleCurves = new VehicleCurve[0];
        }
        
        public void Editor_Run()
        {
        }

        public void Editor_Update()
        {
        }

        public void Editor_Pause()
        {
            Debug.Log(Editor_Time);
            Editor_Running = false;
        }

        public void Editor_Stop()
        {
            Editor_Running = false;
            Editor_Time = 0;
            EndTime = 0;

            OnDisable();
            OnEnable();
        }

        public void OnValidate()
        {

        }

        /// <summary>
        /// Runs only while Draw is set. Each active curve is re-measured if its control points
        /// moved or it has no ship or follower yet, without creating a ship. During an editor run,
        /// only curves whose StartTime is before Editor_Time and that haven't ended are drawn.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (Draw)
            {
                if (transform.hasChanged)
                { 
                    OnValidate();
                    transform.hasChanged = false;
                }

                foreach (var vehicleCurve in VehicleCurves)
                {
                    if (vehicleCurve.ControlPointContainer == null)
                        continue;
                
                    if (!vehicleCurve.ControlPointContainer.gameObject.activeInHierarchy)
                        continue;

                    vehicleCurve.CheckNeedsRebuild(false);

                    if (Editor_Running)
                    {
                        if (Editor_Time > vehicleCurve.StartTime && vehicleCurve.EndTime <= 0.0f)
                        {
                            vehicleCurve.Draw();
                        }
                    }
                    else
                    {
                        vehicleCurve.Draw();        
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// One vehicle's path and ship. StartTime and EndTime are in sequence time; Move creates the
    /// ship lazily.
    /// </summary>
    [System.Serializable]
    public class VehicleCurve
    {
        [HideInInspector]
        public string Name;
        public Transform ControlPointContainer;
        public CatmullRom Curve;
        public float StartTime;
        public float EndTime { get; private set; }

        public float Speed = 1.0f;
        public float SpeedAtMaxDistance = 5.0f;
        public bool FiresBlasters = true;
		public float BlasterFireRate = -1.0f;
        
        public bool ScaleIn;
        public bool ScaleOut;

        private DalradexBattleSequence BattleSequence
        {
			// Assumes the container's parent carries the DalradexBattleSequence; it is looked up
			// on every access.
			get { return ControlPointContainer.parent.GetComponent<DalradexBattleSequence>(); }
        }

        private CurveFollower _vehicle;
        private Transform _vehicleView;
        /// <summary>
        /// Sum of the times reported at each completed loop of a closed curve; Move subtracts it so
        /// the follower sees only the time since the current loop began.
        /// </summary>
        private float _lastLoopTime;
        /// <summary>
        /// Curve time of the Move call that created the ship, used as the start of the scale-in
        /// ramp.
        /// </summary>
        private float _creationTime;
        private float _prefabScale;

        public void Rebuild(bool rebuildVehicleView = true)
        {
            Name = ControlPointContainer == null ? "NOT-ASSIGNED" : ControlPointContainer.name;

            if (ControlPointContainer == null || !ControlPointContainer.gameObject.activeInHierarchy)
                return;

            // GetComponentsInChildren returns the container itself plus all active descendants at
            // any depth, in hierarchy order; removing the container leaves only its descendants as
            // control points.
            var childTransforms = new List<Transform>(ControlPointContainer.GetComponentsInChildren<Transform>());
            childTransforms.Remove(ControlPointContainer);
            
            if (Curve == null)
                Curve = new CatmullRom(10, childTransforms.ToArray());
            else
                Curve.ControlPoints = childTransforms.ToArray();
            
            Curve.Epsilon = BattleSequence.Epsilon;
            Curve.Clear();
            Curve.MeasureCurve();

            if (rebuildVehicleView)
            {
                if (Application.isPlaying)
                    CreateVehicleView();
                else
                {
                    Editor_CreateVehicleView();
                }
            }
        }

        public void CreateVehicleView()
        {
           // The ship is instantiated only once per curve; later calls reuse it and reset its
           // position.
           if (_vehicleView == null)
           {
               var battleSequence = BattleSequence;
               
               // Create the default vehicle view
			   var defaultPrefab = Name.Contains("rebel") == true ? battleSequence.RebelDefaultPrefab : battleSequence.ImperialDefaultPrefab;
			   _vehicleView = ((GameObject)Object.Instantiate(defaultPrefab, battleSequence.ShipContainer, false)).transform;
               _vehicleView.name = ControlPointContainer.name + "-" + defaultPrefab.name;
               _prefabScale = _vehicleView.transform.localScale.x;

               var laserController = _vehicleView.GetComponent<LaserController>();
               if (!FiresBlasters)
               {
                   laserController.enabled = false;
               }
               else
               {
                   if (BlasterFireRate >= 0.0f)
                   {
                       laserController.Frequency = BlasterFireRate;
                   }
               }
           }

           if (_vehicle == null)
           {
               _vehicle = new CurveFollower();
               _vehicle.Evt_ReachedEnd += OnVehicleReachedEnd;
           }
            
            ResetVehicle();
        }

        public void DestroyVehicleView()
        {
            if (_vehicleView == null)
                return;

            Object.Destroy(_vehicleView.gameObject);
            _vehicleView = null;
        }

        public void OnVehicleReachedEnd(float time)
        {
            // For an open curve, setting EndTime makes UpdateBattleSequence skip it and lets
            // IsSequenceFinished pass it. For a closed loop, the reported time goes into the loop
            // offset instead: if the event reports 8 and Move later gets 8.5, the follower
            // receives 0.5.
            if (!Curve.CloseLoop)
            {
                EndTime = time;
                DestroyVehicleView();
            }
            else
            {
                _lastLoopTime += time;
            }
        }

        /// <summary>
        /// Repositions only if both the follower and the ship exist, but always clears EndTime and
        /// the loop offset.
        /// </summary>
        public void ResetVehicle()
        {
            if (_vehicle != null && _vehicleView != null)
            {
				Vector3 pos;
				Quaternion rot;
                _vehicle.StartMoving(Curve, 0, out pos, out rot);
                _vehicleView.position = pos;
                _vehicleView.rotation = rot;
            }

            EndTime = 0;
            _lastLoopTime = 0;
        }
        
        public void CheckNeedsRebuild(bool rebuildView)
        {
            // Only direct children are checked here, while Rebuild uses all descendants. Every
            // child's flag is cleared, even after a change was already found, so the next check
            // starts fresh.
            var needsRebuild = false;
            foreach (Transform t in ControlPointContainer.transform)
            {
                needsRebuild = needsRebuild || t.hasChanged;
                t.hasChanged = false;
            }

            if (needsRebuild || _vehicle == null || _vehicleView == null)
            {
                Rebuild(rebuildView);
            }
        }

        public void Move(float time)
        {
            // The first Move records its time as the creation time and builds the ship. If the
            // container is missing or inactive, no ship appears and Move does nothing.
            if (_vehicleView == null)
            {
                _creationTime = time;
                Rebuild();
            }

            if (_vehicleView == null)
                return;

            time -= _lastLoopTime;

            var dist = Vector3.Distance(_vehicleView.position, Camera.main.transform.position);
            // Speed is blended by distance to the main camera and clamped: with Speed 1 and
            // SpeedAtMaxDistance 5, a ship 25.5 away moves at 3, and one 51 or more away moves at
            // 5.
            var speed = Mathf.Lerp(Speed, SpeedAtMaxDistance, dist / 51.00f);
            _vehicle.MoveAlongCurve(time, speed, _vehicleView);

            if (EndTime > 0 || Curve.CloseLoop)
            {
                // don't do any scaling once a vehicle has fired past its endpoint.. otherwise
                // it appears as though the vehicle is flying back towards the camera.. not good!
                return;
            }

            AdjustScale(time);
        }

        // please forgive the hackishness of this function.  it's defining a scaling region at the beginning and end of
        // the curve and then scaling the vehicle up and/or down depending on where it falls on the scaled region.  this
        // needs to be more data driven.  for example, the length of the scale region is fixed at the moment.
        private void AdjustScale(float time)
        {
            // Scale-in example: 0.25 after creation gives scale 0.5. Scale-out example: with Speed
            // 2 and curve length 10, position 9.5 gives p2 10.5, delta 0.5 and scale 0.5. When
            // both apply, the scale-out value overwrites the scale-in value.
            var scale = 1.0f;
            if (ScaleIn)
            {
                var scaleTime = time - _creationTime;
                if (scaleTime < 0.50f)
                {
                    scale = scaleTime / 0.50f;
                }
            }

            if (ScaleOut)
            {
                var p = _vehicle.PositionAlongCurve;
                var endDist = _vehicle.Curve.Length;
                var p2 = p + Speed*0.50f;

                if (p2 > endDist)
                {
                    var delta = p2 - endDist;
                    scale = 1.0f - (delta)/(Speed*0.50f);
                }
            }
            _vehicleView.localScale = scale*_prefabScale*Vector3.one;
        }

        public void Draw()
        {
        }

		private void Editor_CreateVehicleView()
        {
        }

		public void Editor_DestroyVehicleView(bool delay)
        {
        }    
    }
}
