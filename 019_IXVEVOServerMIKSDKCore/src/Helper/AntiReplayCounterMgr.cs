/*
 * Keeps two anti-replay counters, one for settings and one for actions, and reads and writes both
 * through the MIKSCCM object under the single key "AntiReplayCounter". InitCounters loads both
 * values. GetARCounter raises the chosen counter at most once per instance and marks the state
 * MODIFIED. SaveCounters then writes both values as decimal strings, but only while the state is
 * MODIFIED.
 */
using System;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.SDKCore.Helper
{
    internal class AntiReplayCounterMgr
    {
        public static string sAntiReplayCounter = "AntiReplayCounter";

        public static string sSettingARC = "SettingARCounter";

        public static string sActionARC = "ActionARCounter";

        /// <summary>
        /// This field is static, so every instance uses the object passed to the most recently run
        /// constructor.
        /// </summary>
        private static MIKSCCM m_MIKSCCM;

        private enum COUNTER_STATE
        {
            INVALID,
            LOADED,
            MODIFIED,
            SAVED
        }

        /// <summary>
        /// Both counters hold 1 until InitCounters fills them through the ref arguments.
        /// </summary>
        private uint settingARCvalue = 1u;

        private uint actionARCvalue = 1u;

        /// <summary>
        /// Once set, these flags are never cleared, so each counter is incremented at most once for
        /// the life of the instance.
        /// </summary>
        private bool isSettingARCvalueDirty = false;

        private bool isActionARCvalueDirty = false;

        private ILogger log = LogService.GetInstance();

        private COUNTER_STATE counterState = COUNTER_STATE.INVALID;

        public AntiReplayCounterMgr(MIKSCCM miksscm)
        {
            m_MIKSCCM = miksscm;
        }

        /// <summary>
        /// Returns whatever RetriveARCounter returns, or false if it throws; after a throw,
        /// counterState stays as it was.
        /// </summary>
        public bool InitCounters()
        {
            bool result = false;
            try
            {
                result = m_MIKSCCM.RetriveARCounter(sAntiReplayCounter, ref settingARCvalue, ref actionARCvalue);
                counterState = COUNTER_STATE.LOADED;
                log.Info($"Counter state is: {counterState} and loaded values settingARCvalue:{settingARCvalue}  actionARCvalue {actionARCvalue}");
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public bool SaveCounters()
        {
            // Nothing is written unless GetARCounter has changed a value since the last save, and
            // the method returns true either way.
            if (COUNTER_STATE.MODIFIED == counterState)
            {
                m_MIKSCCM.StoreARCounter(sAntiReplayCounter, settingARCvalue.ToString(), actionARCvalue.ToString());
                counterState = COUNTER_STATE.SAVED;
                log.Info($"Counter state is: {counterState} and loaded values settingARCvalue:{settingARCvalue}  actionARCvalue {actionARCvalue}");
            }

            return true;
        }

        /// <summary>
        /// A counterType of false selects the setting counter and true selects the action counter.
        /// Example: with a loaded value of 5, the first call returns 6 and every later call for the
        /// same type also returns 6. At uint.MaxValue the increment wraps to 0 in the default
        /// unchecked context.
        /// </summary>
        public uint GetARCounter(bool counterType)
        {
            if (!counterType)
            {
                if (!isSettingARCvalueDirty)
                {
                    isSettingARCvalueDirty = true;
                    settingARCvalue++;
                    counterState = COUNTER_STATE.MODIFIED;
                    log.Info($"Counter state is: {counterState} and loaded values settingARCvalue:{settingARCvalue}  actionARCvalue {actionARCvalue}");
                }

                return settingARCvalue;
            }

            if (!isActionARCvalueDirty)
            {
                isActionARCvalueDirty = true;
                actionARCvalue++;
                counterState = COUNTER_STATE.MODIFIED;
                log.Info($"Counter state is: {counterState} and loaded values settingARCvalue:{settingARCvalue}  actionARCvalue {actionARCvalue}");
            }

            return actionARCvalue;
        }
    }
}
