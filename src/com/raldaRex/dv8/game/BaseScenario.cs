/*
 * Runs a scripted scenario on top of the map: it loads and saves per-map progress, and answers the
 * game's permission queries. LoadMap builds fresh map data and resumes a saved copy only when that
 * copy is unfinished and its file hash matches. Tutorial-style scripts narrow what the player may
 * do through whitelists of actions, objects per action, and grid points; the Can* queries all
 * resolve against these. Button overrides, selection intercept areas and advisor popups let a
 * script replace default input handling. OnStart and OnFinish must be paired, because they attach
 * and detach the scenario event handler and load and unload the local server.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Protocol.Serialization;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine;
using com.raldaRex.dv8.net;

namespace com.raldaRex.dv8.game
{
    public class BaseScenario : SerializableSFSType {

        /// <summary>
        /// Appended to MapName (or a campaign file name) to form the progress file name, e.g. "3"
        /// becomes "3.bin".
        /// </summary>
        protected const string SAVE_NAME = ".bin";

        public string MapId {
            get;
            protected set;
        }
        public string MapName {
            get;
            protected set;
        }

        public PlayerMapDataVO mapData;

        /// <summary>
        /// Grid points the player may select; null or empty means every point is selectable.
        /// Duplicates are not filtered.
        /// </summary>
        private List<Vector2i> _allowedPoints;
        /// <summary>
        /// Action whitelist; null or empty means every action is allowed, so removing the last
        /// entry lifts all action restrictions.
        /// </summary>
        private List<string> _allowedActions;
        /// <summary>
        /// Per-action object whitelist. Entries may be object references, GridObject unique ids or
        /// core names, UI tokens, or the "__PLACE_MODE__" marker; an action with no entry accepts
        /// any object.
        /// </summary>
        private Dictionary<string, List<object>> _allowedObjects;
        /// <summary>
        /// UI token to handler; a matching token makes CustomButtonBehaviour run the handler
        /// instead of the default button logic.
        /// </summary>
        private Dictionary<string, ReturnVoid> _buttonOverrides;

        public List<SelectionInterceptArea> _selectionIntercepts;

        public virtual void ClearMap() {
            this.mapData.Clear(MapName + SAVE_NAME);
        }

        /// <summary>
        /// Passing false leaves an existing isComplete flag untouched rather than clearing it.
        /// </summary>
        public virtual void SaveMap(bool shouldComplete = false) {

            // tell the map data it's finished
            if (shouldComplete)
                this.mapData.isComplete = shouldComplete;

            // save progress
            this.mapData.Save(this.MapName + SAVE_NAME);
        }

        /// <summary>
        /// The order matters. Fresh data is built first so its fileHashString reflects the current
        /// map file, and only then is the saved copy compared against it. The id is read after
        /// mapData is final, because overrides may fall back to mapData.mapId. Finished saves or
        /// saves from a changed file are ignored.
        /// </summary>
        protected virtual void LoadMap(bool useSavedCopy = true) {

            // create an empty reference to map data
            this.mapData = CreateMapDataVO();

            // check progress file, load it if it's found and no conflict (no checksum, against the original file)
            if (useSavedCopy) {
                PlayerMapDataVO prevData = PlayerMapDataVO.Load(this.MapName + SAVE_NAME);
                if (prevData != null && !prevData.isComplete && prevData.fileHashString == this.mapData.fileHashString)
                    this.mapData = prevData;
            }

            // get the map id
            this.MapId = this.GetMapId();

            // The local server is loaded before mapData.LoadMap and is unloaded again in OnFinish.
            LocalServer.Load();
            this.mapData.LoadMap();
        }

        protected virtual PlayerMapDataVO CreateMapDataVO() {

            // Starts from fixed default fields, then lets the parser fill the rest from the JSON
            // that GetJSON returns. The base GetJSON returns an empty string, so subclasses supply
            // the real map text.
            PlayerMapDataVO mapData = PlayerMapDataVO.New("0", 20, 2, "UNSPECIFIED", "0");
            mapData.totalScorePoints = 0;
            mapData.allianceId = 0;
            mapData.posY = 16;
            mapData.posX = 8;

            // get the json
            string json = this.GetJSON(mapData);
            this.PopulateFromJSON(mapData, json);

            return mapData;
        }

        protected virtual string GetJSON(PlayerMapDataVO mapData) {
            return string.Empty;
        }

        protected virtual void PopulateFromJSON(PlayerMapDataVO mapData, string json) {

            // populate with json
            TileMapParser parser = new TileMapParser(mapData, json);
            parser.Start();
        }

        protected virtual string GetMapId() {
            return string.Empty;
        }

        //
        // API
        //

        public virtual void OnStart() {
            // Subscribes before loading so scenario events raised during LoadMap already reach
            // OnScenarioEvent; OnFinish must unsubscribe or the handler stays attached.
            EventManager.event_ScenarioEvent += this.OnScenarioEvent;
            this.LoadMap(true);
        }

        public virtual void OnFinish() {
            EventManager.event_ScenarioEvent -= this.OnScenarioEvent;
            LocalServer.Unload();
        }

        public virtual bool IsCinematic() {
            return SettingsManager.GetBool("Cinematic");
        }

        public virtual void OnScenarioEvent(string id, object data) {

        }

        public virtual bool OnLoadMap(string playerId, string mapId) {
            return false;
        }

        public virtual bool OnReconnectLoadMap() {
            return true;
        }

        public virtual bool OnReconnectClearMap() {
            return true;
        }

        /**
         * 
         * ACTION SCRIPTS
         * 
         */

        public bool IsActionAllowed(string action) {

            if (this._allowedActions == null || this._allowedActions.Count == 0)
                return true;

            return this._allowedActions.Contains(action);
        }

        /// <summary>
        /// Passes only if the action itself passes. With no object lists at all, or no list for
        /// this action, any object passes. A GridObject also passes when it is the object currently
        /// being moved and the list holds the place-mode marker, or when its unique id or core name
        /// is listed. Otherwise the object reference itself must be in the list.
        /// </summary>
        public bool IsActionAllowed(string action, object obj) {

            if (this.IsActionAllowed(action)) {

                if (this._allowedObjects == null || this._allowedObjects.Count == 0)
                    return true;

                if (this._allowedObjects.ContainsKey(action)) {

                    List<object> tmpAllowed = this._allowedObjects[action];

                    if (obj is GridObject) {
                        GridObject go = obj as GridObject;
                        if (go == SelectionManager.GetMoveObject() && tmpAllowed.Contains("__PLACE_MODE__")) {
                            Debug.Log("BaseScenario :: IsActionAllowed :: Place mode? Returning true for action: " + action);
                            return true;
                        }
                        if(tmpAllowed.Contains(go.GetUniqueId()) || tmpAllowed.Contains(go.GetCoreName(false)))
                            return true;
                    }

                    return tmpAllowed.Contains(obj);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the whitelist with the caller's list instance, so later AllowAction or
        /// RestrictAction calls modify that same list.
        /// </summary>
        public void RestrictActionsTo(List<string> allowedActions) {
            this._allowedActions = allowedActions;
        }

        /// <summary>
        /// The first action added to an empty list turns on restriction mode. For that reason, the
        /// two generic dialog buttons are whitelisted under INTERACT_WITH at the same time. The
        /// nested call adds INTERACT_WITH when the list already has one entry, so it does not
        /// trigger itself again.
        /// </summary>
        public void AllowAction(string action) {
            if (this._allowedActions == null)
                this._allowedActions = new List<string>();

            bool shouldAddOtherActions = this._allowedActions.Count == 0;
            if (!this._allowedActions.Contains(action))
                this._allowedActions.Add(action);

            // we've restricted these actions, we must add these too...
            if(shouldAddOtherActions)
                this.AllowAction(ScenarioAction.INTERACT_WITH, "GenericOkayButton", "GenericCloseButton");


        }

        /// <summary>
        /// Also whitelists the action itself, so restricting an object implicitly enables its
        /// action.
        /// </summary>
        public void AllowAction(string action, object obj) {

            this.AllowAction(action);

            if (this._allowedObjects == null)
                this._allowedObjects = new Dictionary<string, List<object>>();

            if (!this._allowedObjects.ContainsKey(action))
                this._allowedObjects[action] = new List<object>();

            List<object> allowed = this._allowedObjects[action];

            if(!allowed.Contains(obj))
                allowed.Add(obj);
        }

        public void AllowAction(string action, params object[] data) {

            foreach (object o in data)
                this.AllowAction(action, o);
        }

        /// <summary>
        /// Only removes the action from the whitelist; object entries for it stay in
        /// _allowedObjects.
        /// </summary>
        public void RestrictAction(string action) {
            if(this._allowedActions != null && this._allowedActions.Contains(action))
                this._allowedActions.Remove(action);
        }

        public void RestrictAction(string action, object obj) {
            if (this._allowedObjects == null || !this._allowedObjects.ContainsKey(action))
                return;

            List<object> allowed = this._allowedObjects[action];

            if (allowed.Contains(obj))
                allowed.Remove(obj);
        }

        /// <summary>
        /// Lifts action and object restrictions only; allowed points, selection intercepts and
        /// button overrides are kept.
        /// </summary>
        public void RemoveRestrictions() {

            if(this._allowedActions != null)
                this._allowedActions.Clear();

            if(this._allowedObjects != null)
                this._allowedObjects.Clear();
        }

        public void AllowAllPositions() {

            if(this._allowedPoints != null)
                this._allowedPoints.Clear();
        }

        /// <summary>
        /// With size 0 or less only (x, y) is added. The circular case delegates to MapManager. The
        /// square case covers size*2+1 tiles per side: for x=5, y=5, size=1 the width is 3, x runs
        /// 4..6 and y runs 4..6, giving 9 points. The x and y parameters are reused as loop
        /// counters.
        /// </summary>
        public void AllowPositionArea(int x, int y, int size, bool isCircular = false) {

            if (size <= 0) {

                this.AllowPosition(x, y);

            } else if(isCircular) {

                List<Vector2> points = MapManager.GetPointsInCircle(x, y, size);
                this.AllowPositions(points);

            } else {

                List<Vector2> points = new List<Vector2>();

                int width = size*2+1;

                int sY = y - size;
                int maxX = x - size + width;
                int maxY = y - size + width;

                x = x - size;

                for (; x < maxX; x++) {
                    y = sY;
                    for (; y < maxY; y++) {

                        Vector2 value = new Vector2(x, y);
                        points.Add(value);
                    }
                }

                this.AllowPositions(points);
            }
        }

        public void AllowPositions(List<Vector2> positions) {

            foreach(Vector2 v in positions)
                this.AllowPosition(v);
        }

        public void AllowPosition(Vector2 position) {
            // The casts truncate toward zero, so 2.7 becomes 2 and -0.5 becomes 0.
            this.AllowPosition((int)position.x, (int) position.y);
        }

        public void AllowPosition(int x, int y) {
            if (this._allowedPoints == null)
                this._allowedPoints = new List<Vector2i>();

            Vector2i p = new Vector2i(x, y);
            this._allowedPoints.Add( p );
        }

        public void AddSelectIntercept(SelectionInterceptArea area) {

            if (this._selectionIntercepts == null)
                this._selectionIntercepts = new List<SelectionInterceptArea>();

            if(!this._selectionIntercepts.Contains(area))
                this._selectionIntercepts.Add(area);
        }

        public void RemoveSelectIntercept(SelectionInterceptArea area) {

            if(this._selectionIntercepts == null)
                return;

            if(this._selectionIntercepts.Contains(area))
                this._selectionIntercepts.Remove(area);
        }

        /// <summary>
        /// True only when an intercept redirects the point somewhere else. A position equal to the
        /// matching area's origin reports false.
        /// </summary>
        public virtual bool CustomSelectionBehaviour(Vector2 position) {
            return !this.GetCustomSelectionPoint(position).Equals(position);
        }

        /// <summary>
        /// Areas are checked in insertion order, and the first one containing the point wins.
        /// </summary>
        public virtual Vector2 GetCustomSelectionPoint(Vector2 position) {
            if (this._selectionIntercepts == null)
                return position;

            foreach(SelectionInterceptArea area in this._selectionIntercepts) {
                if(area.Contains(position))
                    return area.origin;
            }

            return position;
        }


        public virtual bool CanSquadSelect() {
            return this.IsActionAllowed(ScenarioAction.SQUAD_SELECT);
        }

        public virtual bool CanSelect(Vector2i position) {
            // An active advisor blocks selection before any whitelist is consulted; the other
            // input checks follow the same pattern.
            if (UIManager.IsAdvisorActive())
                return false;

            // no specific points defined, everything can be selected
            if (this._allowedPoints == null || this._allowedPoints.Count == 0)
                return true;

            // A linear scan over the allowed points; any single match suffices.
            foreach(Vector2i p in this._allowedPoints) {
                if(p == position)
                    return true;
            }

            return false;
        }

        public virtual bool CanSelect(GameObject gameObject) {
            if (UIManager.IsAdvisorActive())
                return false;

            return this.IsActionAllowed(ScenarioAction.SELECT_OBJECT, gameObject);
        }

        public virtual bool CanSelectBorder(Vector2 position) {

            if(UIManager.IsAdvisorActive())
                return false;

            return this.IsActionAllowed(ScenarioAction.SELECT_BORDER);
        }

        public virtual bool CanSelect(GridObject gridObject, bool squadSelect = false) {

            if (UIManager.IsAdvisorActive())
                return false;

            if (squadSelect)
                return this.IsActionAllowed(ScenarioAction.SQUAD_SELECT);

            return this.IsActionAllowed(ScenarioAction.SINGLE_SELECT, gridObject);
        }

        public virtual bool CanDeselect(GridObject gridObject) {

            if (UIManager.IsAdvisorActive())
                return false;

            return this.IsActionAllowed(ScenarioAction.DESELECT_OBJECT, gridObject);
        }

        public virtual bool CanDrag(GridObject gridObject) {
            return this.IsActionAllowed(ScenarioAction.DRAG_OBJECT);
        }

        public virtual bool CanCloseAttackBuffer() {
            return this.IsActionAllowed(ScenarioAction.CLOSE_ATTACK_BUFFER);
        }

        public virtual bool CanOpenAttackBuffer() {
            return this.IsActionAllowed(ScenarioAction.OPEN_ATTACK_BUFFER);
        }

        public virtual bool CanCloseDefendBuffer() {
            return this.IsActionAllowed(ScenarioAction.CLOSE_DEFEND_BUFFER);
        }

        public virtual bool CanOpenDefendBuffer() {
            return this.IsActionAllowed(ScenarioAction.OPEN_DEFEND_BUFFER);
        }

        public virtual bool CanMoveUnitsManually() {
            return true;
        }

        public virtual bool CanMove(TravellingObject traveller, Vector2 position) {

            if (UIManager.IsAdvisorActive())
                return false;

            return this.IsActionAllowed(ScenarioAction.START_MOVE);
        }

        public virtual bool CanLongPress(GridObject gridObject) {

            if (UIManager.IsAdvisorActive())
                return false;

            return this.IsActionAllowed(ScenarioAction.LONG_PRESS);
        }

        /// <summary>
        /// Both the attacker and the target must pass the ATTACK_OBJECT object check.
        /// </summary>
        public virtual bool CanAttack(TurretObject turret, GridObject target) {
            return this.IsActionAllowed(ScenarioAction.ATTACK_OBJECT, turret) 
                && this.IsActionAllowed(ScenarioAction.ATTACK_OBJECT, target);
        }

        public virtual bool CanAttack(UnitObject unit, GridObject target) {
            return this.IsActionAllowed(ScenarioAction.ATTACK_OBJECT, unit) 
                && this.IsActionAllowed(ScenarioAction.ATTACK_OBJECT, target);
        }

        public virtual bool CanRecall(UnitObject unit, bool isInactivity = false) {

            // since the option to recall in inactivity is debugging only, prevent anyway.
            if (isInactivity)
                return false;

            return this.IsActionAllowed(ScenarioAction.WITHDRAW_UNIT, unit);
        }

        public virtual bool CanInteractWith(GameObject element) {

            // Checked before the advisor check, so the generic OK and close buttons keep working
            // on the disconnected popup even while an advisor is shown.
            if (GameManager.UI.IsPopupActive("DISCONNECTED")) {
                if (UIManager.GetToken(element) == "GenericOkayButton" || UIManager.GetToken(element) == "GenericCloseButton")
                    return true;
            }

            if (UIManager.IsAdvisorActive())
                return false;

            // Object filtering applies only when INTERACT_WITH is allowed and has its own list;
            // otherwise every element may be used.
            if (this.IsActionAllowed(ScenarioAction.INTERACT_WITH) && this._allowedObjects != null &&
                this._allowedObjects.ContainsKey(ScenarioAction.INTERACT_WITH)) {

                List<object> tmpAllowed = this._allowedObjects[ScenarioAction.INTERACT_WITH];

                // special case where we just allow these for debug purposes to exit
                if (tmpAllowed.Count == 2)
                    return true;

                // Entries match either by UI token string or by being a Component on the same
                // GameObject.
                foreach (object obj in tmpAllowed) {
                    Component c = obj as Component;
                    string s = obj as string;

                    if (s != null && s == UIManager.GetToken(element))
                        return true;

                    if (c != null && c.gameObject == element)
                        return true;
                }

                return false;
            }

            return true;
        }

        public virtual bool CanPanCamera() {
            return this.IsActionAllowed(ScenarioAction.CAMERA_PAN);
        }

        public virtual bool CanZoomCamera() {
            return this.IsActionAllowed(ScenarioAction.CAMERA_ZOOM);
        }

        public virtual bool CanRotateCamera() {
            return this.IsActionAllowed(ScenarioAction.CAMERA_ROTATE);
        }

        public virtual bool CanShowBottomBar(GridObject gridObject) {
            return this.IsActionAllowed(ScenarioAction.SHOW_BOTTOM_BAR, gridObject);
        }

        public virtual bool CanShowWalkPositions(GridObject gridObject) {
            return this.IsActionAllowed(ScenarioAction.SHOW_WALK_POSITIONS, gridObject);
        }

        /**
         * 
         * BUTTON BEHAVIOUR
         * 
         */
        public void AddButtonOverride(string token, ReturnVoid buttonHandler) {

            if(this._buttonOverrides == null)
                this._buttonOverrides = new Dictionary<string, ReturnVoid>();

            // Dictionary.Add throws if the token is already registered, so remove an existing
            // override before replacing it.
            this._buttonOverrides.Add(token, buttonHandler);
        }

        public void RemoveButtonOverride(string token) {

            if (this._buttonOverrides == null)
                return;

            this._buttonOverrides.Remove(token);
        }

        /// <summary>
        /// True means the handler ran and the caller should skip its default behaviour.
        /// </summary>
        public bool CustomButtonBehaviour(string token) {

            if (this._buttonOverrides == null || this._buttonOverrides.Count == 0)
                return false;

            if (!this._buttonOverrides.ContainsKey(token))
                return false;

            ReturnVoid customHandler = this._buttonOverrides[token];
            customHandler();

            return true;
        }

        /**
         * 
         * HELP SCRIPTS
         * 
         */
        public void ShowAdvisor(ScenarioAdvisor logic, object data) {

            string message = this.GetAdvisorMessage(logic, data);

            UIManager.ShowAdvisor(logic.side, message, logic.sprite, logic.uniqueId, logic.isAlternate);
            // When the advisor closes, the logic receives null output first, then OnAdvisorRemoved
            // is broadcast with the advisor's uniqueId.
            UIManager.SetAdvisorCallback(delegate() {
                logic.OnOutput(null);
                EventManager.OnScenarioEvent("OnAdvisorRemoved", logic.uniqueId);
            });
        }

        protected virtual string GetAdvisorMessage(ScenarioAdvisor logic, object data) {
            return logic.GetMessage(data);
        }

        /**
         * 
         * CUSTOM ADDITIONS
         * 
         */
        public void SetActionEnabled(string functionName, bool isEnabled) {

        }

        public bool IsActionEnabled(string functionName) {
            return false;
        }

        public bool IsActive() {
            // A reference comparison with the scenario that ScenarioManager reports as active.
            return ScenarioManager.GetActive() == this;
        }
    }
}
