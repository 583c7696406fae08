/*
 * Keeps a process-wide stack of cleanup handlers and runs them when the application domain unloads
 * or the process exits. The static constructor creates the shared lock and then the single
 * instance, whose constructor subscribes one method to both events. AddHandler pushes handlers
 * under the lock. The unload method takes the same lock and invokes every stacked handler, newest
 * first, because a Stack enumerates from its top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using System.Threading;

namespace Microsoft.VisualC
{
    internal class ModuleUninitializer : Stack
    {
        private static object _lock;
        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // One delegate serves both events. The stack is only enumerated, never popped, so
            // handlers stay registered after a run.
            EventHandler value = this.SingletonDomainUnload;
            currentDomain.DomainUnload += value;
            currentDomain.ProcessExit += value;
        }
        [PrePrepareMethod, SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool flag = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Passing the flag by reference lets the finally block release the lock only if it
                // was really taken.
                Monitor.Enter(_lock, ref flag);
                IEnumerator enumerator = this.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        EventHandler handler = (EventHandler)enumerator.Current;
                        handler(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(_lock);
                }
            }
        }
        [SecurityCritical]
        static ModuleUninitializer()
        {
            ModuleUninitializer._lock = new object();
            ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
        }
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool flag = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                Monitor.Enter(_lock, ref flag);
                // Preparing the delegate now readies it for the constrained region in which the
                // unload method later invokes it.
                RuntimeHelpers.PrepareDelegate(handler);
                base.Push(handler);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(_lock);
                }
            }
        }
    }
}
