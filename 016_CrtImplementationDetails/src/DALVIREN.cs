/*
 * Binds reflection handles for device entry points and keeps a process-wide stack of cleanup
 * handlers that run at teardown. EntryPointMethods fills each of its MethodInfo fields by name
 * when the type is first used. ModuleUninitializer is a singleton. AddHandler pushes handlers
 * under a shared lock, and SingletonDomainUnload, hooked to both DomainUnload and ProcessExit,
 * calls them under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security;
using System.Security.Policy;
using System.Runtime.Serialization;
using System.Reflection;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

/// <summary>
/// Each field holds a reflection handle to one device entry point: the DALVIREN adapter's public
/// EntryPoint method of the same name.
/// </summary>
class EntryPointMethods
{
  /// <summary>
  /// Runs once, before first use of any field. Binding is by field name, so renaming a field
  /// changes what it resolves to. A name with no matching public static method leaves the field
  /// null.
  /// </summary>
  static EntryPointMethods()
  {
    // Only public static fields are enumerated, which covers every handle declared below.
    foreach (var field in typeof(EntryPointMethods).GetFields(BindingFlags.Public | BindingFlags.Static))
    {
      field.SetValue(null, typeof(Tobii.QuavaRia.DalvirenAdapter.EntryPoint).GetMethod(field.Name, BindingFlags.Public | BindingFlags.Static));
    }
  }

  public static System.Reflection.MethodInfo Initialize;
  public static System.Reflection.MethodInfo Terminate;
  public static System.Reflection.MethodInfo SetControls;
  public static System.Reflection.MethodInfo SetControlsEx;
  public static System.Reflection.MethodInfo SetMessageCallback;
  public static System.Reflection.MethodInfo SetComponentVisible;
  public static System.Reflection.MethodInfo GetComponentVisible;
  public static System.Reflection.MethodInfo GetPaused;
  public static System.Reflection.MethodInfo SetPaused;
  public static System.Reflection.MethodInfo ChangeSetting;
  public static System.Reflection.MethodInfo RefreshSetting;
  public static System.Reflection.MethodInfo RefreshAllSettings;
  public static System.Reflection.MethodInfo GetWindowsControlEnabled;
  public static System.Reflection.MethodInfo SetWindowsControlEnabled;
  public static System.Reflection.MethodInfo SetTrackStatusVisible;
  public static System.Reflection.MethodInfo LoadCalibrationFromFile;
  public static System.Reflection.MethodInfo SaveCalibrationToFile;
  public static System.Reflection.MethodInfo GetUserProfileNames;
  public static System.Reflection.MethodInfo CreateUserProfile;
  public static System.Reflection.MethodInfo DeleteUserProfile;
  public static System.Reflection.MethodInfo IsConnected;
  public static System.Reflection.MethodInfo GetProductId;
  public static System.Reflection.MethodInfo GetCalibResult;

  public static System.Reflection.MethodInfo Calibrate;
  public static System.Reflection.MethodInfo Recalibrate;
  public static System.Reflection.MethodInfo InitializeEx;
}

namespace CrtImplementationDetails
{
  internal class ModuleUninitializer : System.Collections.Stack
  {
    [SecuritySafeCritical]
    internal void AddHandler(EventHandler handler)
    {
      // This flag records whether Enter actually took the lock, so the finally block exits only a
      // lock that is held.
      bool gotLock = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        RuntimeHelpers.PrepareConstrainedRegions();
        System.Threading.Monitor.Enter(ModuleUninitializer.@lock, ref gotLock);
        // Prepares the handler ahead of time so it can be invoked reliably during unload.
        RuntimeHelpers.PrepareDelegate(handler);
        // Stack order is last-in-first-out, so teardown calls handlers in reverse order of
        // registration.
        this.Push(handler);
      }
      finally
      {
        if (gotLock)
        {
          System.Threading.Monitor.Exit(ModuleUninitializer.@lock);
        }
      }
    }

    [SecurityCritical]
    static ModuleUninitializer()
    {
      // Creating the singleton here subscribes it to the unload events exactly once.
      ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
    }

    /// <summary>
    /// Shared by AddHandler and SingletonDomainUnload, so a registration cannot modify the stack
    /// while it is being enumerated.
    /// </summary>
    private static object @lock = new object();
    internal static ModuleUninitializer _ModuleUninitializer;

    [SecuritySafeCritical]
    private ModuleUninitializer()
    {
      EventHandler uninitializer = new EventHandler(this.SingletonDomainUnload);
      AppDomain.CurrentDomain.DomainUnload +=uninitializer;
      AppDomain.CurrentDomain.ProcessExit += uninitializer;
    }

    [PrePrepareMethod]
    [SecurityCritical]
    private void SingletonDomainUnload(object source, EventArgs arguments)
    {
      bool gotLock = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        RuntimeHelpers.PrepareConstrainedRegions();
        System.Threading.Monitor.Enter(ModuleUninitializer.@lock, ref gotLock);
        // Newest handlers run first. An exception from one handler leaves the remaining handlers
        // uncalled, but the finally block still releases the lock.
        foreach (EventHandler handler in this)
          handler(source, arguments);
      }
      finally
      {
        if (gotLock)
        {
          System.Threading.Monitor.Exit(ModuleUninitializer.@lock);
        }
      }
    }
  }

  [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
      /// <summary>
      /// Deserialization constructor required for the Serializable exception.
      /// </summary>
      protected OpenMPWithMultipleAppdomainsException
                (SerializationInfo info, StreamingContext context) : base(info, context) {}
          
      public OpenMPWithMultipleAppdomainsException() {}
    }
}
