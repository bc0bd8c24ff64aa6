/*
 * Bundles one or more ActionVOs into a single server extension request. The constructor captures
 * the local player id, guid, user id and access token, and AddAction queues actions. GetRequest
 * serializes each action through GetSFSObject, which also signs it with GenerateSig and leaves the
 * result in sig. Everything is then wrapped under the "DV8.updateData" command of a "transmit"
 * request.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Requests;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo
{
    public class ActionRequestVO : VOBase, IVOIn
    {
        public string playerId;
        public string userId;
        public string accessToken;
        public string socialId;
        public List<ActionVO> actions;

        public string sig;
        public string guid;

        /// <summary>
        /// Identity is read when the request is built, so later changes to the player or token are
        /// not seen.
        /// </summary>
        public ActionRequestVO()
        {
            actions = new List<ActionVO>();

            playerId = PlayerManager.GetLocalPlayerId();
            guid = GameManager.GetLocalGuid();
            userId = GameManager.UserId;
            accessToken = GameManager.AccessToken;
        }

        public void AddAction(ActionVO actionVO)
        {
            actions.Add(actionVO);
        }

        /// <summary>
        /// The seed is guid, player id, the action's type, action and id, then each signed value in
        /// key order, with booleans as 1 and 0. Example: guid "g", player "p", type "t", action
        /// "a", id "i" and values {b: true, a: 5} give "gptai51" before hashing.
        /// </summary>
        public string GenerateSig(ActionVO actionVO, SortedDictionary<string, object> keys)
        {
            string seed = guid + playerId + actionVO.type + actionVO.action + actionVO.id;

            foreach(KeyValuePair<string, object> pair in keys)
            {
                string val = pair.Value.ToString();
                if(val == "True") val = "1";
                if(val == "False") val = "0";
                seed += val;
            }

            return GameUtil.MD5Hash(seed);
        }

        /// <summary>
        /// Each action becomes an object under an empty key, plus its CLR type name in "type".
        /// </summary>
        public ISFSObject GetSFSObject(ActionVO actionVO)
        {
            ISFSObject root = new SFSObject();
            ISFSObject container = new SFSObject();
            root.PutUtfString("playerId", actionVO.playerId);
            root.PutUtfString("action", actionVO.action);
            root.PutUtfString("id", actionVO.id);
            root.PutUtfString("type", actionVO.type);
            root.PutInt("time", actionVO.time);

            container.PutSFSObject(string.Empty, root);
            container.PutUtfString("type", actionVO.GetType().ToString());

            ISFSObject sfsObj = new SFSObject();
            SortedDictionary<string, object> keys = new SortedDictionary<string, object>();
            foreach(KeyValuePair<string, object> pair in actionVO.values)
            {
                // Values are written with the SFS type matching their runtime type, and any type
                // not listed must be a string for the final cast. Nested VOs are sent as objects
                // but left out of the signature.
                if(!(pair.Value is VOBase))
                {
                    if(pair.Value is bool) sfsObj.PutBool(pair.Key, (bool) pair.Value);
                    else if(pair.Value is float) sfsObj.PutFloat(pair.Key, (float) pair.Value);
                    else if(pair.Value is double) sfsObj.PutDouble(pair.Key, (double) pair.Value);
                    else if(pair.Value is int || pair.Value is System.Int32) sfsObj.PutInt(pair.Key, System.Convert.ToInt32(pair.Value));
                    else if(pair.Value is long) sfsObj.PutLong(pair.Key, (long) pair.Value);
                    else if(pair.Value is Int16) sfsObj.PutShort(pair.Key, (short) pair.Value);
                    else if(pair.Value is String[]) sfsObj.PutUtfStringArray(pair.Key, (String[]) pair.Value);
                    else sfsObj.PutUtfString(pair.Key, (string) pair.Value);
                    keys[pair.Key] = pair.Value;
                }
                else
                {
                    sfsObj.PutSFSObject(pair.Key, ((VOBase) pair.Value).GetSFSFromVO());
                }
            }

            root.PutSFSObject("values", sfsObj);

            // Each call overwrites sig, so after GetRequest it holds the last action's signature.
            sig = GenerateSig(actionVO, keys);
            return container;
        }

        public ExtensionRequest GetRequest()
        {
            // Needs at least one queued action; the first supplies the request time.
            ActionVO mainAction = actions[0];
            ISFSObject parameters = new SFSObject();
            parameters.PutUtfString("command", "DV8.updateData");
            ISFSArray args = new SFSArray();
            ISFSArray acArray = new SFSArray();

            foreach(ActionVO avo in actions)
            {
                acArray.AddSFSObject(GetSFSObject(avo));
            }

            ISFSObject obj = new SFSObject();
            ISFSObject vo = new SFSObject();
            vo.PutUtfString("playerId", playerId);
            vo.PutUtfString("socialId", GameManager.UserId);
            vo.PutUtfString("guid", guid);
            vo.PutUtfString("sig", sig);
            vo.PutUtfString("userId", userId);
            vo.PutUtfString("accessToken", accessToken);
            vo.PutInt("time", mainAction.time);
            vo.PutSFSArray("actions", acArray);
            obj.PutSFSObject(string.Empty, vo);
            obj.PutUtfString("type", this.GetType().ToString());
            args.AddSFSObject(obj);
            parameters.PutSFSArray("arguments", args);

            ExtensionRequest request = new ExtensionRequest("transmit", parameters);

            return request;
        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
