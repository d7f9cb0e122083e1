/*
 * Base class for analytics back ends. Every virtual method is empty, and subclasses override the
 * ones they need. The manager uses CanLogEventCategory to decide which events reach each module.
 */
namespace BrivaRo.Metrics
{
    using System.Collections.Generic;
    using UnityEngine;
    using System;

    public class MetricsModule
    {
        List<string> m_FilterList; 

        public MetricsModule(){}

        public virtual void Init( Dictionary<string, object> lInitParams = null ){}

        public virtual void ApplicationPaused( bool lPausedState ){}

        public void SetCategoryFilter( List<string> lFilterList )
        {
            m_FilterList = lFilterList;
        }

        public virtual void LogEvent( string lCategory, string lName, Dictionary<string, object> lParams ){}

        public virtual void LogTransaction( string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature ){ }

        /// <summary>
        /// Returns true only if a filter list was set and it holds the exact category string.
        /// SetCategoryFilter keeps the caller's list rather than a copy, so later changes to that
        /// list take effect.
        /// </summary>
        public bool CanLogEventCategory( string lEventCategory )
        {
            return ( m_FilterList != null && m_FilterList.Contains(lEventCategory) );
        }

        public virtual void Dispose() { }
    }
}
