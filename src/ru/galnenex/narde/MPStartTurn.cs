/*
 * Waits between turns of an online match. On entry it enables the chat and statistics buttons and
 * runs the shared entry logic. Each frame it passes at most one queued start-turn command to End,
 * which logs it and hands it to the base class.
 */
using UnityEngine;
using System;
using System.Linq;
using ru.galnenex.utils;
using ru.galnenex.common;
using ru.galnenex.common.data;
using ru.galnenex.networking;
using ru.galnenex.common.other;
using ru.galnenex.common.Facebook;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using ru.galnenex.common.model;
using ru.galnenex.common.PurchaseFail;
using com.selretor.game.nardi.ui;

namespace ru.galnenex.narde
{
    public class MPStartTurn : GamePlayBaseLogic
    {
        public MPStartTurn() : base() { }
        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "ChatBtn", "StatBtn");
            base.OnEnter();
        }

        public override void OnUpdate(params object[] args)
        {
            // A queued command is handled before the base update runs in the same frame.
            if (startTurnQueue != null && startTurnQueue.Count > 0)
            {
                Debug.LogError(U.ToString(startTurnQueue.ToArray()));
                End(startTurnQueue.Dequeue());
            }

            base.OnUpdate(args);
        }
        public override void End(params object[] args)
        {
            Debug.Log("[" + DateTime.Now.TimeOfDay + "]ST------------------------ " + args[0].ToString());

            base.End(args);
        }
        /// <summary>
        /// Only opponent connection errors are handled here, with extra[0] as the flag and extra[1]
        /// as the string array; every other event name is ignored.
        /// </summary>
        protected override void EventEnd(params object[] args)
        {
            Debug.Log("[" + DateTime.Now.TimeOfDay + "]ST EE------------------------ " + args[0].ToString());
            object[] extra = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_opponent_connect_err":
                    OpponentConnectionError((bool)extra[0], (string[])extra[1]);
                    break;
            }
        }
    }
}
