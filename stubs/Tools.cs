// Stand-in for the VSTO runtime (Microsoft.Office.Tools*, Microsoft.VisualStudio.Tools.*), not VSTO itself:
// what InboxTool's designer files call, so that the stand-in Outlook program loads the add-in as Outlook does.
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.VisualStudio.Tools.Office.Runtime;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { }
    }

    public interface IEntryPoint
    {
        void Initialize(IServiceProvider hostContext);
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }

    public interface IHostItemProvider { }
}

namespace Microsoft.VisualStudio.Tools.Office
{
    public interface IOfficeEntryPoint { }
}

namespace Microsoft.VisualStudio.Tools.Office.Runtime
{
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}

namespace Microsoft.Office.Tools
{
    public class CustomTaskPaneCollection : IDisposable
    {
        /// <summary>
        /// Unlike the VSTO class, this stub ignores its arguments and holds no task panes; its
        /// Dispose does nothing.
        /// </summary>
        public CustomTaskPaneCollection(IHostItemProvider hostItemProvider, IServiceProvider hostContext, string primaryCookie, object containerComponent, string identifier) { }
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonReadOnlyCollection
    {
        /// <summary>
        /// This stub always returns the default value (null for a class) instead of the ribbons of
        /// the inspector.
        /// </summary>
        protected T GetRibbonContextCollection<T>(Inspector inspector) { return default(T); }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public interface IFormRegion { }

    public class FormRegionReadOnlyCollection
    {
        public FormRegionReadOnlyCollection() { }
        public FormRegionReadOnlyCollection(IList<IFormRegion> list) { }
    }

    // no cached data, task panes, ribbons or form regions in the stand-in
    public abstract class OutlookAddIn : IEntryPoint
    {
        protected IServiceProvider HostContext;
        protected object ItemProvider;
        protected ICachedDataHost DataHost;
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected OutlookAddIn(string primaryCookie, string identifier) { }

        protected T GetHostItem<T>(Type type, string primaryCookie) { return (T)HostContext.GetService(type); }
        /// <summary>
        /// This stub always returns an empty list, and the overloads below return the default
        /// value, whereas VSTO returns the form regions that are open.
        /// </summary>
        public IList<IFormRegion> GetFormRegions() { return new List<IFormRegion>(); }
        public T GetFormRegions<T>(Explorer explorer) { return default(T); }
        public T GetFormRegions<T>(Inspector inspector) { return default(T); }
        protected void BeginInit() { }
        protected void EndInit() { }
        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() { }
        protected virtual void OnStartup() { if (Startup != null) Startup(this, EventArgs.Empty); }
        protected virtual void OnShutdown() { if (Shutdown != null) Shutdown(this, EventArgs.Empty); }

        void IEntryPoint.Initialize(IServiceProvider hostContext) { HostContext = hostContext; Initialize(); }
        void IEntryPoint.InitializeDataBindings() { InitializeDataBindings(); }
        void IEntryPoint.FinishInitialization() { FinishInitialization(); }
        void IEntryPoint.OnShutdown() { OnShutdown(); }
    }
}
