/*
 * Blends child transforms of a switch between a recorded off pose and on pose. Editor context-menu
 * commands fill displays with one StateDisplay per descendant, record and preview the two poses,
 * and prune displays whose states do not differ. At runtime, Press and its wrappers set each
 * display's FloatSmooth target to 0 or 1 and play sounds. FixedUpdate, and Update while the game
 * is paused, advance the blend, and each display lerps its transform and drives its
 * ICustomStateSwitcher helpers. SwitchMessageList and SwitchMessage queue SendMessage calls to be
 * delivered after a game-time or real-time delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Gameplay/State Displayer")]
public class StateDisplayer : ResetableObject {
	// This class describes some transform params.
	[Serializable]
	public class TransformParams {
        /// <summary>
        /// These are local-space values, so SetTo and BlendTo place the object relative to its
        /// parent.
        /// </summary>
        public Vector3 pos;
        public Quaternion rot;
        public Vector3 scale;

		// Copy this to transform.
        public void SetTo(Transform t) {
			if (t == null) {
				return;
			}
            t.localPosition = this.pos;
            t.localRotation = this.rot;
            t.localScale    = this.scale;
        }

		// Copy transform params to this class.
        public void GetFrom(Transform t) {
			if (t == null) {
				return;
			}
            this.pos   = t.localPosition;
            this.rot   = t.localRotation;
            this.scale = t.localScale;
        }

		// Copy blended params to transform.
        public void BlendTo(TransformParams ones, float percent, Transform t, Rigidbody r) {
			if (t == null) {
				return;
			}
            // A percent of 0 gives this pose and 1 gives ones; the Lerp calls clamp t to the 0..1
            // range. Example: pos (0,0,0) to (0,2,0) at 0.25 gives (0,0.5,0).
            t.localPosition = Vector3.Lerp(this.pos, ones.pos, percent);
            t.localRotation = Quaternion.Lerp(this.rot, ones.rot, percent);
            t.localScale    = Vector3.Lerp(this.scale, ones.scale, percent);
        }

		// Compares transform params.
		public override bool Equals(object obj) {
	        // Compares pos, rot and scale with their exact Equals. The == and != operators below
	        // rely on this, and so do the off/on checks in StateDisplay.
	        TransformParams tr = obj as TransformParams;
	        if (tr == null) {
	            return false;
	        }
	        
	        // Return true if the fields match:
	        bool posEqual   = this.pos.Equals(tr.pos);
	        bool rotEqual   = this.rot.Equals(tr.rot);
	        bool scaleEqual = this.scale.Equals(tr.scale);
	        return posEqual && rotEqual && scaleEqual;
	    }
	    
	    public override int GetHashCode() {
	        // XOR of the three field hashes, so params that are Equals always get equal hashes.
	        int hash = this.pos.GetHashCode()
	                 ^ this.rot.GetHashCode()
			         ^ this.scale.GetHashCode();
			return hash;
	    }
	    
	    public static bool operator !=(TransformParams first, TransformParams second) {
			// Defined as the negation of == so both operators agree, including on null.
			return !(first == second);
	    }
	    
	    public static bool operator ==(TransformParams first, TransformParams second) {
	        // If both are null, or both are same instance, return true.
	        if (System.Object.ReferenceEquals(first, second)) {
	            return true;
	        }
	        
	        // If one is null, but not both, return false.
	        if (((object) first == null) || ((object) second == null)) {
				// The casts to object keep the null checks from calling this operator again.
				if (System.Object.ReferenceEquals(first, null) 
					&& System.Object.ReferenceEquals(second, null)) {
					return true;
				}
	            return false;
	        }
	        
	        return first.Equals(second);
	    }
	}

	// This class describes one transform, which can change its params according to state.
	[Serializable]
	public class StateDisplay {
        /// <summary>
        /// t is the transform being driven. r is set only by CreateRigidbodiesIfNeeded and is
        /// handed to BlendTo.
        /// </summary>
        public Transform        t;
        public Rigidbody        r;

        public TransformParams  off = new TransformParams();
        public TransformParams  on  = new TransformParams();
		/// <summary>
		/// The blend value: 0 is off and 1 is on. Set moves its target and Update advances its
		/// value.
		/// </summary>
		public FloatSmooth      v   = new FloatSmooth(1);

		public List<ICustomStateSwitcher> customDisplays = new List<ICustomStateSwitcher>();

		public StateDisplay(Transform transform) {
			// Each component found on the same GameObject (WaterStream, MeshRenderer,
			// ParticleSystem, Animation with a clip, Rigidbody) adds one helper to customDisplays.
			// WaterStream is used directly; the others get a matching StateSwitcher component.
			t = transform;
			if (t == null) {
				return;
			}
			{
				WaterStream ws = t.gameObject.GetComponent<WaterStream>();
				if (ws != null) {
					customDisplays.Add(ws);
				}
			}
			{
				MeshRenderer mr = t.gameObject.GetComponent<MeshRenderer>();
				if (mr != null) {
					StateSwitcherMaterial sswm = 
						t.gameObject.GetOrAddComponent<StateSwitcherMaterial>();
					customDisplays.Add(sswm);
				}
			}
			{
				ParticleSystem ps = t.gameObject.GetComponent<ParticleSystem>();
				if (ps != null) {
					StateSwitcherParticleSystem sswp = 
						t.gameObject.GetOrAddComponent<StateSwitcherParticleSystem>();
					customDisplays.Add(sswp);
				}
			}
			{
				Animation anim = t.gameObject.GetComponent<Animation>();
				if (anim != null && anim.animation != null) {
					StateSwitcherAnimation sswa = 
						t.gameObject.GetOrAddComponent<StateSwitcherAnimation>();
					customDisplays.Add(sswa);
				}
			}
			{
				Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
				if (rb != null) {
					StateSwitcherRigidbody sswr = 
						t.gameObject.GetOrAddComponent<StateSwitcherRigidbody>();
					customDisplays.Add(sswr);
				}
			}
		}

		// Update the display.
        public void Update(float dt) {
			// If the blend had already finished before this step and is still finished, the pose
			// and helpers are left alone. The step on which it finishes still writes the final
			// value.
			bool wasFinished = this.v.isFinishedNow;
            this.v.Update(dt);
			if (wasFinished && this.v.isFinishedNow) {
				return;
			}
			// Apply transform params.
            this.off.BlendTo(on, this.v.value, this.t, this.r);
			foreach (ICustomStateSwitcher ssw in this.customDisplays) {
				if (ssw != null) {
					ssw.SetEnablePercent(v.value);
				}
			}
		}

		// Set state between on and off.
		public void Set(bool on) {
			// Changes only the target; the transform moves in later Update calls.
			if (on) {
				this.v.target = 1;
			} else {
				this.v.target = 0;
			}
		}

		// Save state between on and off.
		public void InitState(bool isOn) {
			// Call it once with the object posed off (false) and once posed on (true). It copies
			// the current local transform and asks each helper to record its own state.
			if (isOn) {
				this.on.GetFrom(t);
			} else {
				this.off.GetFrom(t);
			}
			foreach (ICustomStateSwitcher ssw in this.customDisplays) {
				ssw.SaveState(isOn);
			}
		}

		// Set instantly state to on or off
		public void SetStateInstant(bool isOn) {
			// Writes the stored pose at once and sets helpers to 0 or 1, without changing v.
			if (isOn) {
				this.on.SetTo(t);
			} else {
				this.off.SetTo(t);
			}
			foreach (ICustomStateSwitcher ssw in this.customDisplays) {
				ssw.SetEnablePercent(isOn ? 1 : 0);
			};
		}

		// Add rigidbody if it is needed to render the rigidbody correctly.
		internal void CreateRigidbodiesIfNeeded() {
			if (t == null) {
				return;
			}
			// A kinematic rigidbody is added only when the two poses differ, the subtree has a
			// Collider, and it has no WaterPhysics or KillTriggerScript.
			if (off != on && t.gameObject.GetComponentInChildren<Collider>() != null
				&& t.gameObject.GetComponentInChildren<WaterPhysics>() == null
				&& t.gameObject.GetComponentInChildren<KillTriggerScript>() == null) {
				// add rigid body if it was not added before and it needed for correct render
				r = t.gameObject.GetOrAddComponent<Rigidbody>();
				r.isKinematic = true;
			}
		}

		// This display is empty and should be removed from its parent.
		internal bool IsEmpty() {
			// True only when every helper reference is null and both t and r are null, as happens
			// after their objects are destroyed.
			bool completeEmpty = true;
			foreach (ICustomStateSwitcher ssw in customDisplays) {
				if (ssw != null) {
					completeEmpty = false;
				}
			}
			return completeEmpty && (t == null && r == null);
		}

		// If on and off states are identical, remove this display.
		internal bool StatesAreIdentical() {
			// This has a side effect: every helper whose states match is destroyed and removed. It
			// returns true only if all helpers were removed and off == on. Example: an unchanged
			// material helper plus a changing particle helper leaves only the particle helper and
			// returns false.
			int index = 0;
			bool shouldBeDestroyed = true;
			while (index < customDisplays.Count) {
				if (customDisplays[index].StatesAreIdentical()) {
					UnityEngine.Object.DestroyImmediate(customDisplays[index]);
					customDisplays.RemoveAt(index);
				} else {
					index++;
					shouldBeDestroyed = false;
				}
			}
			return shouldBeDestroyed && (off == on);
		}

		/// <summary>
		/// Saves target and then value; Load reads them in the same order.
		/// </summary>
		internal void Save(ResetableObjectState s) {
			s.SaveFloat(this.v.target);
			s.SaveFloat(this.v.value);
		}

		internal void Load(ResetableObjectState s) {
			this.v.target = s.LoadFloat();
			this.v.value = s.LoadFloat();
			// Applies the loaded blend straight away instead of waiting for the next Update.
			this.off.BlendTo(on, this.v.value, this.t, this.r);
			foreach (ICustomStateSwitcher ssw in this.customDisplays) {
				if (ssw != null) {
					ssw.SetEnablePercent(v.value);
				}
			}
		}
	}

	/// <summary>
	/// The current state; changed only through Press and Load.
	/// </summary>
	public bool                 isPressed           = false;
	public List<StateDisplay>   displays            = new List<StateDisplay>();
	public float                switchSpeed         = 3.0f;
	public bool                 isTriggeredByBallOnly=true;
    public AudioClip            soundEnable;
    public AudioClip            soundDisable;
    public AudioClip            soundOnLooped;

    private AudioSource         audioCached;
    private AudioSource         audioLooped;

	/// <summary>
	/// Captured in Awake, and ResetMe returns to it.
	/// </summary>
	private bool                isPressedAtStart    = false;

	protected override void ResetMe() {
		// Press animates and plays sound only if the state actually changes.
		Press(isPressedAtStart);
		StopAllCoroutines();
		base.ResetMe();
	}

	protected override void Load(ResetableObjectState s) {
		// Save also writes nothing while the component is disabled, so enabled must be the same
		// when saving and loading.
		if (!enabled) {
			return;
		}
		base.Load(s);
		bool isOn = s.LoadBool();
		// Restarts or stops the looped sound and sets the targets, with no switch sound. The
		// d.Load calls then overwrite each blend value, so the pose jumps to the saved blend.
		SetState(isOn, false);
		this.isPressed = isOn;
		foreach (StateDisplay d in this.displays) {
			d.Load(s);
		}
	}

	protected override void Save(ResetableObjectState s) {
		if (!enabled) {
			return;
		}
		base.Save(s);
		s.SaveBool(this.isPressed);
		foreach (StateDisplay d in this.displays) {
			d.Save(s);
		}
	}

	// Remove identical states and destroyed objects
	[ContextMenu("Optimize")]
	void Optimize() {
		// The index moves on only when the entry is kept, because RemoveAt shifts the next entry
		// into the current slot.
		int index = 0;
		while (index < this.displays.Count) {
			if (this.displays[index].IsEmpty()) {
				this.displays.RemoveAt(index);
			} else if (this.displays[index].StatesAreIdentical()) {
				if (this.displays[index].t != null) {
					Debug.Log(this.displays[index].t.gameObject.name + " is not changing");
				}
				this.displays.RemoveAt(index);
			} else {
				index++;
			}
		}
	}

	// Set object state to off.
	[ContextMenu("Save Off")]
    void SetOffStates() {
        // An empty list is filled from the hierarchy first; the same applies to the other three
        // Save/Apply commands.
        if (this.displays.Count == 0) {
            FillDisplays();
        }
        foreach(var d in displays) {
            d.InitState(false);
        }
    }

    // Set object state to on.
	[ContextMenu("Save On")]
	void SetOnStates() {
        if (this.displays.Count == 0) {
            FillDisplays();
        }
        foreach(var d in displays) {
            d.InitState(true);
        }
    }

    // Apply off state.
	[ContextMenu("Apply Off")]
	void ApplyOffStates() {
        if (this.displays.Count == 0) {
            FillDisplays();
        }
        foreach(var d in displays) {
            d.SetStateInstant(false);
        }
    }

	// Apply on state
	[ContextMenu("Apply On")]
	void ApplyOnStates() {
        if (this.displays.Count == 0) {
            FillDisplays();
        }
        foreach(var d in displays) {
            d.SetStateInstant(true);
        }
    }

	// Clear all saved states
	[ContextMenu("Clear states")]
	void ClearStates() {
		this.displays.Clear();
	}

	// Fill list of transforms that should be rendered differently for on and off states.
    void FillDisplays() {
        // Rebuilds from scratch, so any recorded states are lost.
        this.displays.Clear();
        FillDisplays(transform);
    }

    /// <summary>
    /// Depth-first pre-order walk of the descendants, not counting the parent itself. Example: A
    /// with children B (child C) and D gives B, C, D.
    /// </summary>
    void FillDisplays(Transform parent) {
        int children = parent.childCount;
        for(int i=0; i<children; ++i) {
            Transform child = parent.GetChild(i);
            this.displays.Add(new StateDisplay(child));
            FillDisplays(child);
        }
    }

	// Enable state
    public void Enable() {
        if (!this.isPressed) {
			Press(true);
		}
    }

	// Play sound from audio source.
	void PlayOnce(AudioClip clip) {
		// Uses the AudioSource set up in Awake, with AudioListener.volume passed as the volume
		// scale.
		if (clip != null) {
			this.audioCached.PlayOneShot(clip, AudioListener.volume);
		}
	}
	
	// Start sound looping
	void PlayLooped(AudioClip clip) {
		// audioLooped exists only if soundOnLooped was set at Awake.
		if (clip == null || this.audioLooped == null) {
			return;
		}
        this.audioLooped.loop = true;
        this.audioLooped.clip = clip;
		this.audioLooped.Play();
	}
	
	// Stop audio source.
	void StopLoopedSound() {
		if (this.audioLooped == null) {
			return;
		}
        this.audioLooped.Stop();
	}

	// Disable state
    public void Disable() {
        if (this.isPressed) {
			Press(false);
		}
    }

	// Invert current state
	public void Invert() {
		Press(!this.isPressed);
	}

	// Swicth display from one state to another.
	void Press(bool pressed) {
		// isPressed is always assigned, but sound and blending start only on a real change.
		if (pressed != this.isPressed) {
			SetState(pressed, true);
		}
		this.isPressed = pressed;
	}

	// Set display state and play sounds if it is activated or deactivated.
	void SetState(bool pressed, bool playSwitchSound) {
        // Turning on starts the looped sound and turning off stops it; the one-shot switch sound
        // depends on playSwitchSound.
        if (pressed) {
            PlayLooped(this.soundOnLooped);
            if (playSwitchSound) {
				PlayOnce(this.soundEnable);
			}
		} else {
			StopLoopedSound();
			if (playSwitchSound) {
				PlayOnce(this.soundDisable);
			}
		}

		foreach(var d in displays) {
			d.Set(pressed);
		}
	}

	/// <summary>
	/// Applies the serialized isPressed as the starting target and loop sound, with no switch
	/// sound.
	/// </summary>
	private void Start() {
		SetState(this.isPressed, false);
	}

	protected override void Awake() {
		base.Awake();
		// Recorded before any switching so ResetMe can return to the state the object started in.
		this.isPressedAtStart = this.isPressed;
		foreach(var d in displays) {
			d.CreateRigidbodiesIfNeeded();
		}
		// Create cached audios.
        this.audioCached = gameObject.GetOrAddComponent<AudioSource>();
        this.audioCached.playOnAwake = false;
        this.audioCached.loop = false;

        if (this.soundOnLooped != null) {
            this.audioLooped = gameObject.AddComponent<AudioSource>();
            this.CopyAudioParams(this.audioLooped, this.audioCached);
            this.audioLooped.clip = this.soundOnLooped;
            this.audioLooped.loop = true;
            this.audioLooped.playOnAwake = false;
            this.audioLooped.Stop();
        }
	}

	// Copy audio settings from audiosource A to audio source B.
    void CopyAudioParams(AudioSource to, AudioSource from) {
        // Copies only volume, distances and rolloff; the other settings keep their defaults.
        to.volume = from.volume;
        to.minDistance = from.minDistance;
        to.maxDistance = from.maxDistance;
        to.rolloffMode = from.rolloffMode;
    }

	void Update () {
        // While the game is paused, FixedUpdate's advancing is replaced by real-time updates here.
        // With a GameScript present, this happens only while the camera has an interest point.
        if (GameTime.isPaused) {
            if (GameScript.Instance != null) {
                if (GameScript.Instance.CameraHasInterestPoint()) {
                    UpdateDisplays(TimeManager.Instance.DeltaRealTime);
                }
            } else {
                UpdateDisplays(TimeManager.Instance.DeltaRealTime);
            }
        }
	}

	void FixedUpdate() {
		// In normal play the blend advances here at the fixed physics step.
		UpdateDisplays(Time.fixedDeltaTime);
	}

	void UpdateDisplays(float dt) {
        foreach(var d in displays) {
			// The step is scaled by switchSpeed. Example: a fixedDeltaTime of 0.02 with the
			// default 3.0 gives 0.06 per call.
			d.Update(dt * this.switchSpeed);
        }
    }
}

// This class describes all suspended messages regarding state switching.
class SwitchMessageList {
	/// <summary>
	/// Messages waiting for their delay to run out; Update removes the ones that have fired.
	/// </summary>
	private List<SwitchMessage>	messages = new List<SwitchMessage>();

	public void Add(float deltaTime, bool isRealTime, EActivationMessage message, GameObject target) {
		// Recreates the list if it is null, then drops messages that have no target.
		if (this.messages == null) {
			this.messages = new List<SwitchMessage>();
		}
		if (target == null) {
			return;
		}
		this.messages.Add(new SwitchMessage(deltaTime, isRealTime, message, target));
	}

	public void Update(float deltaTime, float deltaRealTime) {
		// Every message is checked first, and those at zero time left are removed afterwards. A
		// message added with a delay of 0 is sent on the next Update.
		foreach (SwitchMessage msg in this.messages) {
			msg.Check(deltaTime, deltaRealTime);
		}
		this.messages.RemoveAll(this.IsFinished);
	}

	public bool IsFinished(SwitchMessage m) {
		return m.IsFinished();
	}

	internal void Save(ResetableObjectState s) {
		// Writes the count and then each message; Load reads the count and rebuilds the list,
		// replacing its old contents.
		s.SaveInt(this.messages.Count);
		foreach (SwitchMessage msg in this.messages) {
			msg.Save(s);
		}
	}

	internal void Load(ResetableObjectState s) {
		int count = s.LoadInt();
		this.messages.Clear();
		for (int i = 0; i < count; ++i) {
			this.messages.Add(new SwitchMessage(s));
		}
	}

	internal void Reset() {
		// Drops pending messages without sending them.
		this.messages.Clear();
	}
}

// This class describes suspended messages regarding state switching.
class SwitchMessage {
	/// <summary>
	/// Chooses whether Check counts down with game time or real time.
	/// </summary>
	private bool		isRealTime = false;
	private float		timeLeft = 0;
	private EActivationMessage	message;
	private GameObject	target;

	public SwitchMessage(float timeLeft, bool isRealTime, EActivationMessage message, GameObject target) {
		this.timeLeft = timeLeft;
		this.message = message;
		this.target = target;
		this.isRealTime = isRealTime;
	}

	public SwitchMessage(ResetableObjectState s) {
		Load(s);
	}

	public void Check(float deltaTime, float realDeltaTime) {
		float delta = deltaTime;
		if (this.isRealTime) {
			delta = realDeltaTime;
		}
		// Example: 0.5 left with a delta of 0.2 becomes 0.3, then 0.1. On the next call 0.1 is not
		// greater than 0.2, so the message fires.
		if (this.timeLeft > delta) {
			this.timeLeft -= delta;
			return;
		}
		// Zeroing before the null check means a message with a lost target is still finished and
		// gets removed.
		this.timeLeft = 0;
		if (this.target == null) {
			Debug.LogWarning("Gameobject is null in suspeneded message!");
			return;
		}
		// The enum value's name is used as the method name; no receiver is not an error.
		this.target.SendMessage(this.message.ToString(), SendMessageOptions.DontRequireReceiver);
	}

	public void Save(ResetableObjectState s) {
		// The order is time left, message, target and real-time flag, and Load reads them in the
		// same order.
		s.SaveFloat(this.timeLeft);
		s.SaveInt((int)this.message);
		s.SaveGo(this.target);
		s.SaveBool(this.isRealTime);
	}

	public void Load(ResetableObjectState s) {
		this.timeLeft = s.LoadFloat();
		this.message = (EActivationMessage)s.LoadInt();
		this.target = s.LoadGo();
		this.isRealTime = s.LoadBool();
	}

	internal bool IsFinished() {
		// True once Check has zeroed the time, or if a message was created or loaded with zero or
		// negative time.
		return this.timeLeft <= 0;
	}
}
