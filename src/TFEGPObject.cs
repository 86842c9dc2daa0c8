/*
 * Drives a destroyable gameplay object whose parts are grouped in a tree of layers, and pays out
 * its score when destroyed. Awake turns the index lists stored in layersRef into Layer references
 * and takes element 0 as the root. The first entry into the collider named Area1 starts
 * InitializeLayersCO, which waits for TFE.Dictionary, enables the root layer and initializes the
 * nested layers disabled. Each destroyed part reports through Layer.PartDestroyed to
 * OnPartDestroyed here, which unlocks blocked layers or calls DestroyObject once the root-wide
 * destroyed count reaches totalParts. Entering Area1, Area2 or Area3 also records the zone and
 * fires the matching UnityEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using WelraNo.Settings;
using SRF;
using SRF.Components;

public class TFEGPObject : MonoBehaviour {

    /// <summary>
    /// Flat list of every layer; ids in layersBlockedByPartsIds and layersBlockedByLayersIds are
    /// indices into this list, and element 0 becomes the root.
    /// </summary>
    public List<Layer> layersRef;
    [HideInInspector]
    public Layer layers;
    [HideInInspector]
    public Layer layersBlockedByGlobalParts;
    /// <summary>
    /// Sums wordLength over all child TFEGPWord components, inactive ones included because of the
    /// true argument; InitializeLayersCO copies it into score.
    /// </summary>
    public int wordsLength
    {
        get
        {
            int totalLength = 0;
            var words = GetComponentsInChildren<TFEGPWord>(true);
            for (int i = 0; i < words.Length; i++)
            {
                totalLength += words[i].wordLength;
            }
            return totalLength;
        }
    }
    /// <summary>
    /// Counted once in Awake from the root as all parts in the layer tree, whether the layers are
    /// active or not; OnPartDestroyed compares the root's destroyed count against it.
    /// </summary>
    [ReadOnlyAttribute]
    public int totalParts;

    /// <summary>
    /// Raised at the end of InitializeLayersCO, not from OnEnable, so it fires only once the layers
    /// have been set up.
    /// </summary>
    public System.Action OnEnableEvent;
    public System.Action OnDisableEvent;

    public TFESpineAnimation.AnimationState initialSpineAnimationState;
    public TFESpineSkeleton tfeSpineSkeleton;
    [ReadOnlyAttribute]
    public TFE.EnemySkin objectSkin;

    //FSM STUFF
    public PlayMakerFSM fsm;

    //ZONE STUFF
    public bool ignoreZoneEvents;
    public UnityEvent OnEnterZone1;
    public UnityEvent OnEnterZone2;
    public UnityEvent OnEnterZone3;

    //EVENTS

    public UnityEvent OnDestroyed;
    public UnityEvent OnAntiradar;
    /// <summary>
    /// Invoked by each TFEGPObjectPart from DestroyPartCO, once per destroyed part.
    /// </summary>
    public UnityEvent _OnPartDestroyed;

    //STATE
    [ReadOnlyAttribute]
    public bool active;
    /// <summary>
    /// When true, entering Area1 skips the automatic InitializeLayers call; DestroyObject sets it
    /// back to false.
    /// </summary>
    [ReadOnlyAttribute]
    public bool initializeLayersManually;
    [ReadOnlyAttribute]
    public bool addToTimeRestrainedShipsList;
    /// <summary>
    /// Guard set by InitializeLayers so the coroutine starts at most once until DestroyObject
    /// clears it.
    /// </summary>
    [ReadOnlyAttribute]
    public bool layersInitialized;
    [ReadOnlyAttribute]
    public bool affectedByAntiradar;

    [ReadOnlyAttribute]
    public TFEZone.Zones currentZone;
    /// <summary>
    /// Set to wordsLength one frame after initialization; DestroyObject adds it to energy when the
    /// destruction is by the player.
    /// </summary>
    [ReadOnlyAttribute]
    public int score;
    /// <summary>
    /// Makes the Area1 handling run once per life of the object; DestroyObject clears it.
    /// </summary>
    public bool inArea1;

    /// <summary>
    /// Rebuilds the non-serialized Layer links from their ids. For example, layersBlockedByPartsIds
    /// = [1, 2] on layersRef[0] gives layersRef[0].layersBlockedByParts = [layersRef[1],
    /// layersRef[2]]; an id outside layersRef throws.
    /// </summary>
    public virtual void Awake() {

        for (int i = 0; i < layersRef.Count; i++) {
            if (layersRef[i].hasLayersBlockedByParts) {
                layersRef[i].layersBlockedByParts = new List<Layer>();
                for (int j = 0; j < layersRef[i].layersBlockedByPartsIds.Count; j++) {
                    layersRef[i].layersBlockedByParts.Add(layersRef[layersRef[i].layersBlockedByPartsIds[j]]);
                }
            }

            if (layersRef[i].hasLayersBlockedByLayers) {
                layersRef[i].layersBlockedByLayers = new List<Layer>();
                for (int j = 0; j < layersRef[i].layersBlockedByLayersIds.Count; j++) {
                    layersRef[i].layersBlockedByLayers.Add(layersRef[layersRef[i].layersBlockedByLayersIds[j]]);
                }
            }
        }

        // Requires at least one entry in layersRef; every later traversal starts from this root.
        layers = layersRef[0];
        totalParts = layers.TotalParts();

        if (fsm == null) {
            fsm = GetComponent<PlayMakerFSM>();
        }

    }

    /// <summary>
    /// Stores the skin and forwards it to tfeSpineSkeleton, which must be assigned.
    /// </summary>
    public void SetSkin(TFE.EnemySkin skin)
    {
        objectSkin = skin;
        tfeSpineSkeleton.SetSkin(objectSkin);
    }

    public virtual void OnEnable() {
       
    }

    /// <summary>
    /// Returns early on an inactive GameObject because Unity cannot start a coroutine there; the
    /// flag is set before the coroutine starts so repeated calls during the wait do nothing.
    /// </summary>
    public void InitializeLayers() {
        if (!gameObject.activeSelf) {
            return;
        }

        if (layersInitialized) {
            return;
        }

        layersInitialized = true;

        StartCoroutine(InitializeLayersCO());
    }

    /// <summary>
    /// Waits until TFE.Dictionary reports initialized and then one more second before touching any
    /// layer.
    /// </summary>
    IEnumerator InitializeLayersCO() {
        if (TFEDebugSettings.debug) {
            Debug.Log("Initializing layers");
        }

        yield return new WaitUntil(()=> TFE.Dictionary.initialized);
        yield return new WaitForSeconds(1);

        // Enables the root's parts and recursively initializes every nested layer disabled, all
        // reporting to OnPartDestroyed.
        layers.Initialize(true, OnPartDestroyed);
        // Event A with argument 1 goes to child spine animations; the next call sends each part
        // the Active enemy state through EventA(int).
        TFEPropagator.Propagate<TFESpineAnimation>(gameObject, TFEPropagator.PropagationType.Children, TFEPropagator.Events.A, 1);
        TFEPropagator.Propagate<TFEGPObjectPart>(gameObject, TFEPropagator.PropagationType.Children, TFEPropagator.Events.A, (int)TFE.EnemyState.Active);

        // A root with no parts already counts as fully destroyed (0 >= 0), so its part-blocked
        // layers are enabled at once; passing no parent here resets their parentLayer to null.
        if (layers.AllPartsDestroyed()) {
            for (int i = 0; i < layers.layersBlockedByParts.Count; i++) {
                layers.layersBlockedByParts[i].Initialize(true, OnPartDestroyed);
            }
        }

        OnEnableEvent?.Invoke();

        affectedByAntiradar = false;
        // Score is read one frame after the events above, from the word lengths at that moment.
        yield return null;
        score = wordsLength;
    }

    /// <summary>
    /// Runs after each part destruction with that part's layer. Example: root has 2 parts and
    /// blocks a layer of 3, so totalParts is 5. The second root part enables the blocked layer;
    /// after its third part, root.TotalPartsDestroyed() gives 2 + 3 = 5, so DestroyObject runs.
    /// </summary>
    void OnPartDestroyed(Layer layer) {
        // Threshold unlocks use the root-wide count and walk from this layer up through its
        // parents, whether or not this layer is cleared.
        layer.CheckMinimumRequirementLayersInParent(layers.TotalPartsDestroyed());

        if (layer.IsParentActive() && layer.AllPartsDestroyed()) {
            if (layer.hasLayersBlockedByParts) {
                layer.EnableLayersBlockedByParts(layers.TotalPartsDestroyed());
            } else if (layers.TotalPartsDestroyed() >= totalParts) {
                DestroyObject();
            } else {
                EvaluateLayersBlockedByLayers();
            }
        }
    }

    /// <summary>
    /// The effect lands 0.9 seconds later and only if the object is still active then.
    /// </summary>
    public void AntiradarEffect() {
        StartCoroutine(AntiradarEffectCO());
    }

    IEnumerator AntiradarEffectCO() {
        yield return new WaitForSeconds(0.9f);
        if (active) {
            ApplyAntiradarEffects();
        }
    }

    /// <summary>
    /// Overridable; the base only sets the flag and raises OnAntiradar.
    /// </summary>
    public virtual void ApplyAntiradarEffects() {
        affectedByAntiradar = true;

        OnAntiradar?.Invoke();
    }

    /// <summary>
    /// Unlocks the root's layer-blocked layers only when the root and every part-blocked layer
    /// below it, recursively, are fully destroyed.
    /// </summary>
    void EvaluateLayersBlockedByLayers() {
        if (layers.AllLayersDestroyed()) {
            layers.EnableLayersBlockedByLayers();
        }
    }

    /// <summary>
    /// Clearing these flags lets a later entry into Area1 initialize the layers again. Only a
    /// player kill adds score to energy and spawns the text, passing 135 when the object is left of
    /// x = 0 and 45 otherwise; score 12 shows the score icon followed by " +12".
    /// </summary>
    public virtual void DestroyObject(bool explodeShip = false, bool byPlayer = true) {
        initializeLayersManually = false;
        layersInitialized = false;

        inArea1 = false;

        if (byPlayer) {
            TFE.gamePlay.data.energy += score;
            TFEGPSpawningManager.Instance.SpawnGPText(TFE.gamePlay.scoreIconCode + " +" + score.ToString(), Color.white, transform.position, transform.position.x < 0 ? 135 : 45, 1, 1.5f);
        }
    }

    public virtual void OnDisable() {
        OnDisableEvent?.Invoke();
    }

    /// <summary>
    /// Areas are matched by the other collider's GameObject name, and nothing happens while active
    /// is false.
    /// </summary>
    public virtual void OnTriggerEnter(Collider other) {
        if (!active) {
            return;
        }

        if (other.name == "Area1") {
            // Layer setup, weapon activation and the Zone1 event run only on the first Area1
            // entry; Area2 and Area3 fire on every entry.
            if (!inArea1) {
                if (!initializeLayersManually) {
                    InitializeLayers();
                }
                TFEPropagator.Propagate<TFEGPWeapon>(gameObject, TFEPropagator.PropagationType.Children, TFEPropagator.Events.A);
                ZoneChanged(TFEZone.Zones.Zone1);
                inArea1 = true;
            }
        }

        if (other.name == "Area2") {
            ZoneChanged(TFEZone.Zones.Zone2);
        }

        if (other.name == "Area3") {
            ZoneChanged(TFEZone.Zones.Zone3);
        }
    }

    /// <summary>
    /// currentZone is updated even when ignoreZoneEvents suppresses the UnityEvents; a zone value
    /// other than the three listed fires nothing.
    /// </summary>
    public virtual void ZoneChanged(TFEZone.Zones zone) {
        currentZone = zone;
        if (ignoreZoneEvents) {
            return;
        }

        if (fsm == null) {
            fsm = GetComponent<PlayMakerFSM>();
        }

        switch (zone) {
            case TFEZone.Zones.Zone1:
                OnEnterZone1.Invoke();
                break;
            case TFEZone.Zones.Zone2:
                OnEnterZone2.Invoke();
                break;
            case TFEZone.Zones.Zone3:
                OnEnterZone3.Invoke();
                break;
        }
    }

    public virtual void AdjustDifficulty() {

    }

    /// <summary>
    /// Counts only active child parts, since the lookup omits inactive objects, that are not yet
    /// destroyed; with none it returns 0.
    /// </summary>
    public int GetTotalCharactersLeft() {
        var parts = GetComponentsInChildren<TFEGPObjectPart>().ToList().Where(part => part.destroyed == false).ToList();
        if (parts.Count == 0) {
            return 0;
        }
        else {
            int chars = 0;
            for (int i = 0; i < parts.Count; i++) {
                chars += parts[i].word.CharactersLeft();
            }
            return chars;
        }
    }

    /// <summary>
    /// Divides each word's local scale by the same factor so words keep their world size: scale 2
    /// turns the object 1 into 2 and a word 1 into 0.5, a net 1.
    /// </summary>
    public void ScaleBy(float scale) {
        transform.localScale = transform.localScale * scale;

        var words = gameObject.GetComponentsInChildren<TFEGPWord>(true);
        for (int i = 0; i < words.Length; i++) {
            words[i].transform.localScale = words[i].transform.localScale / scale;
        }
    }

    /// <summary>
    /// One node of the layer tree: its own parts plus two child lists, one unlocked by destroying
    /// parts and one unlocked by clearing layers.
    /// </summary>
    [Serializable]
    public class Layer {
        public int group;
        public int layer;
        public int refListId;
        /// <summary>
        /// Assigned by Initialize; null marks a layer treated as top level.
        /// </summary>
        public Layer parentLayer;

        /// <summary>
        /// Set only by EnableParts; read by IsParentActive and by TotalPartsDestroyed to skip
        /// layers that were never enabled.
        /// </summary>
        [ReadOnlyAttribute]
        public bool active;
        /// <summary>
        /// Zero means the layer unlocks when its parent's parts are cleared; a positive value
        /// unlocks it once the root-wide destroyed count reaches that number.
        /// </summary>
        [RangeAttribute(0, 10)]
        public int minDestroyedPartsRequired;
        public List<TFEGPObjectPart> parts;
        /// <summary>
        /// Incremented once per PartDestroyed call and reset by Initialize.
        /// </summary>
        [ReadOnlyAttribute]
        public int partsDestroyed;

        [HideInInspector]
        public System.Action<Layer> OnPartDestroyed;

        /// <summary>
        /// Every traversal of layersBlockedByParts is gated on this flag; Awake builds that list
        /// only when the flag is true.
        /// </summary>
        public bool hasLayersBlockedByParts;
        public List<int> layersBlockedByPartsIds;
        [NonSerialized]
        public List<Layer> layersBlockedByParts;
        /// <summary>
        /// One-shot guard for EnableLayersBlockedByParts, cleared by Initialize.
        /// </summary>
        bool layersBlockedByPartsEnabled;

        public bool hasLayersBlockedByLayers;
        public List<int> layersBlockedByLayersIds;
        [NonSerialized]
        public List<Layer> layersBlockedByLayers;
        bool layersBlockedByLayersEnabled;

        /// <summary>
        /// Creates the list on first use but leaves hasLayersBlockedByParts unchanged, so the
        /// traversals here ignore added layers unless that flag is already true.
        /// </summary>
        public void AddToLayersBlockedByParts(Layer layer) {
            if (layersBlockedByParts == null) {
                layersBlockedByParts = new List<Layer>();
            }
            layersBlockedByParts.Add(layer);
        }

        public void AddToLayersBlockedByLayers(Layer layer) {
            if (layersBlockedByLayers == null) {
                layersBlockedByLayers = new List<Layer>();
            }
            layersBlockedByLayers.Add(layer);
        }

        /// <summary>
        /// With no own parts it returns a new list flattening one level of part-blocked layers;
        /// otherwise it returns the parts list itself, not a copy.
        /// </summary>
        public List<TFEGPObjectPart> GetFirstLevelParts() {
            if (parts == null || parts.Count == 0) {
                var partsList = new List<TFEGPObjectPart>();
                for (int i = 0; i < layersBlockedByParts.Count; i++) {
                    for (int j = 0; j < layersBlockedByParts[i].parts.Count; j++) {
                        partsList.Add(layersBlockedByParts[i].parts[j]);
                    }
                }
                return partsList;
            } else {
                return parts;
            }
        }

        /// <summary>
        /// Only the caller's layer gets startsEnabled; all descendants are initialized disabled
        /// with this layer as parent. Assigning each part's OnDestroyed replaces any handler set
        /// earlier.
        /// </summary>
        public void Initialize(bool startsEnabled, Action<Layer> _OnPartDestroyed, Layer _parentLayer = null) {
            partsDestroyed = 0;
            EnableParts(startsEnabled);
            OnPartDestroyed = _OnPartDestroyed;
            parentLayer = _parentLayer;
            layersBlockedByPartsEnabled = false;
            layersBlockedByLayersEnabled = false;
            
            for (int i = 0; i < parts.Count; i++) {
                parts[i].OnDestroyed = PartDestroyed;
            }

            if (hasLayersBlockedByParts) {
                for (int i = 0; i < layersBlockedByParts.Count; i++) {
                    layersBlockedByParts[i].Initialize(false, _OnPartDestroyed, this);
                }
            }

            if (hasLayersBlockedByLayers) {
                for (int i = 0; i < layersBlockedByLayers.Count; i++) {
                    layersBlockedByLayers[i].Initialize(false, _OnPartDestroyed, this);
                }
            }
        }

        /// <summary>
        /// Recurses through both child lists, whether or not the layers are active.
        /// </summary>
        public void PlayAnimationInEverything(TFESpineAnimation.AnimationState animation) {
            for (int i = 0; i < parts.Count; i++) {
                parts[i].PlayAnimation(animation);
            }

            if (hasLayersBlockedByParts) {
                for (int i = 0; i < layersBlockedByParts.Count; i++) {
                    layersBlockedByParts[i].PlayAnimationInEverything(animation);
                }
            }

            if (hasLayersBlockedByLayers) {
                for (int i = 0; i < layersBlockedByLayers.Count; i++) {
                    layersBlockedByLayers[i].PlayAnimationInEverything(animation);
                }
            }

        }

        /// <summary>
        /// The Destroy animation still plays because DestroyPartCO raises this callback before it
        /// marks the part destroyed.
        /// </summary>
        void PartDestroyed(TFEGPObjectPart part) {
            partsDestroyed++;

            part.PlayAnimation(TFESpineAnimation.AnimationState.Destroy);

            OnPartDestroyed?.Invoke(this);
        }

        /// <summary>
        /// Each part's Enable shows or hides its word and starts that part's word check.
        /// </summary>
        public void EnableParts(bool enable) {
            active = enable;
            for (int i = 0; i < parts.Count; i++) {
                parts[i].Enable(enable);
            }
        }

        /// <summary>
        /// Runs once per initialization. With children requiring 0, 3 and 6 and a total of 4, the
        /// first two are enabled; the third waits for CheckMinimumRequirementLayersInParent, since
        /// the guard blocks later calls here.
        /// </summary>
        public void EnableLayersBlockedByParts(float totalDestroyedParts) {
            if (!hasLayersBlockedByParts) {
                return;
            }

            if (layersBlockedByPartsEnabled) {
                return;
            }

            for (int i = 0; i < layersBlockedByParts.Count; i++) {
                if (layersBlockedByParts[i].minDestroyedPartsRequired == 0) {
                    layersBlockedByParts[i].EnableParts(true);
                } else if (layersBlockedByParts[i].minDestroyedPartsRequired <= totalDestroyedParts) {
                    layersBlockedByParts[i].EnableParts(true);
                }
            }
            layersBlockedByPartsEnabled = true;
        }

        /// <summary>
        /// Runs once per initialization and enables every layer-blocked child, ignoring
        /// minDestroyedPartsRequired.
        /// </summary>
        public void EnableLayersBlockedByLayers() {
            if (!hasLayersBlockedByLayers) {
                return;
            }

            if (layersBlockedByLayersEnabled) {
                return;
            }

            for (int i = 0; i < layersBlockedByLayers.Count; i++) {
                layersBlockedByLayers[i].EnableParts(true);
            }
            layersBlockedByLayersEnabled = true;
        }

        /// <summary>
        /// Enables inactive part-blocked children whose nonzero threshold is met, even while this
        /// layer's own parts remain, then repeats the check on each ancestor.
        /// </summary>
        public void CheckMinimumRequirementLayersInParent(float totalDestroyedParts) {
            if (hasLayersBlockedByParts) {
                for (int i = 0; i < layersBlockedByParts.Count; i++) {
                    if (!layersBlockedByParts[i].active && layersBlockedByParts[i].minDestroyedPartsRequired != 0 && layersBlockedByParts[i].minDestroyedPartsRequired <= totalDestroyedParts) {
                        layersBlockedByParts[i].EnableParts(true);
                    }
                }
            }

            if (parentLayer == null)
                return;

            parentLayer.CheckMinimumRequirementLayersInParent(totalDestroyedParts);
        }

        /// <summary>
        /// Counts parts recursively across both child lists, whatever their active state.
        /// </summary>
        public int TotalParts() {
            int total = parts.Count;

            if (hasLayersBlockedByParts) {
                for (int i = 0; i < layersBlockedByParts.Count; i++) {
                    total += layersBlockedByParts[i].TotalParts();
                }
            }

            if (hasLayersBlockedByLayers) {
                for (int i = 0; i < layersBlockedByLayers.Count; i++) {
                    total += layersBlockedByLayers[i].TotalParts();
                }
            }

            return total;
        }

        /// <summary>
        /// Counts only this layer's own destroyed parts until all of them are gone; after that it
        /// adds the totals of active children from both lists.
        /// </summary>
        public int TotalPartsDestroyed() {
            if (!AllPartsDestroyed()) {
                return partsDestroyed;
            }

            int total = partsDestroyed;

            if (hasLayersBlockedByParts) {
                for (int i = 0; i < layersBlockedByParts.Count; i++) {
                    if (layersBlockedByParts[i].active == true) {
                        total += layersBlockedByParts[i].TotalPartsDestroyed();
                    }
                }
            }

            if (hasLayersBlockedByLayers) {
                for (int i = 0; i < layersBlockedByLayers.Count; i++) {
                    if (layersBlockedByLayers[i].active == true) {
                        total += layersBlockedByLayers[i].TotalPartsDestroyed();
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// A layer without a parent counts as having an active parent.
        /// </summary>
        public bool IsParentActive() {
            return parentLayer == null || parentLayer.active == true;
        }

        /// <summary>
        /// Uses &gt;= so a layer with an empty parts list already counts as fully destroyed.
        /// </summary>
        public bool AllPartsDestroyed() {
            return partsDestroyed >= parts.Count;
        }

        /// <summary>
        /// Recurses only through layersBlockedByParts; layer-blocked children do not affect the
        /// result.
        /// </summary>
        public bool AllLayersDestroyed() {
            if (!AllPartsDestroyed()) {
                return false;
            }

            if (!hasLayersBlockedByParts) {
                return true;
            }

            for (int i = 0; i < layersBlockedByParts.Count; i++) {
                if (!layersBlockedByParts[i].AllLayersDestroyed()) {
                    return false;
                }
            }

            return true;
        }
    }
}
