/*
 * Acts as one static hub that passes metrics calls on to registered MetricsModule objects. Init
 * must come first: it finds a MetricsManager already in the scene or makes a GameObject with one.
 * AddModule, LogEvent and LogTransaction refuse to work until that instance exists. Each event
 * goes only to modules whose category filter contains its category. The component also passes
 * Unity's pause callback to every module and disposes them all when it is destroyed.
 */
namespace BrivaRo.Metrics
{
    using System.Collections.Generic;
    using UnityEngine;

    public class MetricsManager : MonoBehaviour
    {
        public enum LoggingMode
        {
            Verbose,
            ErrorsOnly,
            Silent
        }

        /// <summary>
        /// Static, so registered modules outlive the component. The list is created by the first
        /// AddModule.
        /// </summary>
        static List<MetricsModule> m_Modules;
        /// <summary>
        /// ErrorsOnly by default, which also governs any message logged before Init sets a mode.
        /// </summary>
        static LoggingMode m_LogMode = LoggingMode.ErrorsOnly;
        static MetricsManager m_Instance;

        public static LoggingMode LogMode
        {
            get { return m_LogMode; }
            set { m_LogMode = value; }
        }

        public static MetricsManager Instance
        {
            get { return m_Instance; }
        }

        public static void Init(LoggingMode lLogMode)
        {
            // A second call returns early and keeps the first logging mode rather than applying
            // the new one.
            if( m_Instance != null )
            {
                LogError("Already initialized an instance of MetricsManager, will not create another.");
                return;
            }

            // A component already in the scene is adopted, so no second manager object is made.
            m_Instance = MonoBehaviour.FindObjectOfType<MetricsManager>();

            if( m_Instance == null )
            {
                m_Instance = new GameObject("MetricsManager").AddComponent<MetricsManager>();
            }

            if( m_Instance == null )
            {
                LogError("Unable to locate or create an instance of MetricsManager, unable to initialize.");
            }
            else
            {
                m_LogMode = lLogMode;
            }
        }

        /// <summary>
        /// Unity calls this on the manager's GameObject when the app pauses or resumes; true means
        /// paused.
        /// </summary>
        void OnApplicationPause(bool lPausedState)
        {
            if( m_Modules != null )
            {
                for( int i = 0 ; i < m_Modules.Count ; ++i )
                {
                    if( m_Modules[i] == null )
                        continue;

                    m_Modules[i].ApplicationPaused(lPausedState);
                }
            }
        }

        public static void AddModule( MetricsModule lModule )
        {
            if( m_Instance == null )
            {
                LogError("Must call Init for MetricsManager before you can add modules.");
                return;
            }

            if( m_Modules == null )
            {
                m_Modules = new List<MetricsModule>();
            }

            // Contains uses reference equality here, since MetricsModule does not override Equals.
            // Adding the same object twice is ignored, but two new objects of one type are both
            // kept.
            if( m_Modules.Contains(lModule))
            {
                Log(
                    string.Format(
                        "Module already added to the MetricsManager: {0}"
                        , lModule.GetType().Name
                    )
                );

                return;
            }
            else
            {
                m_Modules.Add(lModule);

                Log(
                    string.Format(
                        "Registered module with MetricsManager: {0}"
                        , lModule.GetType().Name
                    )
                );
            }
        }

        public static void LogEvent( string lCategory, string lName, Dictionary<string, object> lParams = null )
        {
            if( m_Instance == null )
            {
                LogError("Must call Init for MetricsManager before you can log event: " + lName);
                return;
            }

            if( m_Modules != null )
            { 
                for( int i = 0 ; i < m_Modules.Count ; ++i )
                {
                    if( m_Modules[i] == null )
                        continue;

                    // A module whose filter was never set rejects every category, so it receives
                    // nothing.
                    if(!m_Modules[i].CanLogEventCategory(lCategory))
                    {
                        continue;
                    }

                    // Every module that passes the filter receives the same dictionary object.
                    m_Modules[i].LogEvent(lCategory, lName, lParams);
                }
            }
        }

        public static void LogTransaction( string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature )
        {
            if( m_Instance == null )
            {
                LogError("Must call Init for MetricsManager before you can log events");
                return;
            }

            if( m_Modules != null )
            { 
                for( int i = 0 ; i < m_Modules.Count ; ++i )
                {
                    if( m_Modules[i] == null )
                        continue;

                    if(!m_Modules[i].CanLogEventCategory(lCategory))
                    {
                        continue;
                    }

                    // Transactions are filtered the same way as events, by the category passed in
                    // with the transaction.
                    m_Modules[i].LogTransaction(lCategory, lProductId, lPrice, lCurrency, lReceipt, lSignature);
                }
            }
        }

        internal static void Log( string lMessage )
        {
            _InternalLog(lMessage, false);
        }

        internal static void LogError( string lMessage )
        {
            _InternalLog(lMessage, true);
        }

        static void _InternalLog( string lMessage, bool lIsError )
        {
            // Errors show in Verbose and ErrorsOnly, plain messages only in Verbose, and Silent
            // shows nothing. For example, with ErrorsOnly a duplicate AddModule message is hidden
            // while a missing-Init error is printed.
            if(lIsError)
            {
                // Only log errors if we aren't in silent mode
                if( m_LogMode != LoggingMode.Silent )
                {
                    Debug.LogError("[Metrics] " + string.Format("{0}", lMessage));
                }
            }
            else
            {
                if( m_LogMode == LoggingMode.Verbose )
                {
                    Debug.Log("[Metrics] " + string.Format("{0}", lMessage));
                }
            }
        }

        /// <summary>
        /// Runs each module's Dispose. The static list is not cleared, so the modules stay
        /// registered.
        /// </summary>
        void OnDestroy()
        {
            if( m_Modules != null )
            { 
                for( int i = 0 ; i < m_Modules.Count ; ++i )
                {
                    m_Modules[i].Dispose();
                }
            }
        }
    }

}
