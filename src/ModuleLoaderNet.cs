/*
 * Defines the exception types for a failed module load, a set of handle classes that keep native
 * memory or pointers until they are disposed, a managed client class over native calls, and a
 * fixed-size native buffer struct. The BncsClient wrapper methods cast their arguments and forward
 * each call to a Module1 function, with the field c as its first argument. Data comes back the
 * other way through the private *Received methods. These turn ANSI pointers into strings and
 * native enums into managed enums, then pass the values to raise_* methods that invoke the
 * subscribed event handlers. Event subscription is synchronized on the instance. Disposal goes
 * through the usual Dispose(bool) pattern.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using msclr.interop;

namespace b
{
   #region ModuleLoaderNet
   /// <summary>
   /// Inside namespace b the bare name Exception means this class, so the base type and parameters
   /// are written as System.Exception to reach the framework type; the class adds no state and each
   /// constructor passes straight through to the base.
   /// </summary>
   [Serializable]
   class Exception
      : System.Exception
   {
       /// <summary>
       /// Deserialization constructor that restores the message and inner exception from info;
       /// being protected, it is reached only by subclasses and by the serializer through
       /// reflection.
       /// </summary>
       protected Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
       {
       }
       public Exception(string message, System.Exception innerException): base( message, innerException)
       {
       }
       public Exception(string message): base( message)
       {
       }
   };

   /// <summary>
   /// Like b.Exception, it adds no state of its own; ModuleLoadExceptionHandlerException derives
   /// from it to carry a second exception.
   /// </summary>
   [Serializable]
   class ModuleLoadException
      : System.Exception
   {
       /// <summary>
       /// Const, so callers read it through the type name and the value is embedded where it is
       /// used; it ends in a newline, so text appended after it starts on a fresh line.
       /// </summary>
       public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

       protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
       {
       }
       public ModuleLoadException(string message, System.Exception innerException): base( message, innerException)
       {
       }
       public ModuleLoadException(string message): base( message)
       {
       }
   };

   /// <summary>
   /// Carries two exceptions: the base InnerException is the primary one and NestedException holds
   /// the later one, and ToString prints them in separate marked sections in that order.
   /// </summary>
   [Serializable]
   class ModuleLoadExceptionHandlerException
      : ModuleLoadException
   {
       /// <summary>
       /// May be null; ToString and GetObjectData both cope with a null value.
       /// </summary>
       private System.Exception nestedException;
       /// <summary>
       /// Placeholders are {0} the runtime type, {1} the message, {2} the primary exception's text
       /// and {3} the nested exception's text, each exception wrapped in start and end marker
       /// lines.
       /// </summary>
       private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

       /// <summary>
       /// Reads the entry that GetObjectData writes under the key "NestedException"; if the two key
       /// strings differ, GetValue throws SerializationException while the object is being rebuilt.
       /// </summary>
       protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
          : base(info, context)
       {
          this.NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
       }
       /// <summary>
       /// The primary exception goes to the base as InnerException and the nested one is kept only
       /// in this class's field.
       /// </summary>
       public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException): base( message, innerException)
       {
          this.NestedException = nestedException;
       }
       public System.Exception NestedException
       {
          get
          {
             return nestedException;
          }
          set
          {
             nestedException = value;
          }
       }
       /// <summary>
       /// Replaces the framework text entirely, so this exception's own stack trace is not printed;
       /// the output is only the type, the message and the full ToString output of both exceptions.
       /// </summary>
       public override   string ToString() 
       {
          string innerMs;
          string nestedMs;
   
          // A null exception becomes an empty string, so its start and end marker lines still
          // appear with nothing between them.
          if (null != InnerException)
             innerMs = InnerException.ToString();
          else
             innerMs = string.Empty;
         
          if (null != NestedException)
             nestedMs = NestedException.ToString();
          else
             nestedMs = string.Empty;
         
          // GetType() fills {0} with the full type name, e.g.
          // "b.ModuleLoadExceptionHandlerException: msg" on the first line after the leading
          // newline.
          return string.Format( formatString, GetType(), (null != Message ? Message : string.Empty), (null != innerMs ? innerMs : string.Empty), (null != nestedMs ? nestedMs : string.Empty));
       }
       /// <summary>
       /// The base fields are written first, then the nested exception is added under the same key
       /// the serialization constructor reads; the declared type System.Exception lets a null value
       /// round-trip.
       /// </summary>
       [System.Security.SecurityCritical]
       public override   void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) 
       {
          base.GetObjectData(info, context);
          info.AddValue("NestedException", NestedException, typeof(System.Exception));
       }
   };
   #endregion
}

namespace msclr.interop
{
   #region context_marshaling
   /// <summary>
   /// Base type for the handle classes below; it has no instance state.
   /// </summary>
   class context_node_base
   {
      public context_node_base()
      {
      }
      /// <summary>
      /// Static, so one value is shared by every instance and subclass; it starts true and is
      /// public and writable.
      /// </summary>
      public static bool _Needs_Context = true;
   }

   /// <summary>
   /// Owns a list of objects; disposing the context disposes every IDisposable in that list, in
   /// list order.
   /// </summary>
   class marshal_context
      : System.IDisposable
   {
      /// <summary>
      /// Internal, so other types in the assembly can add entries; readonly only fixes the list
      /// reference, not its contents, and entries that are not IDisposable are kept but ignored at
      /// disposal.
      /// </summary>
      internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();

      public marshal_context()
      {
      }
      /// <summary>
      /// The MoveNext before the do-while makes this behave like a foreach: an empty list disposes
      /// nothing, and otherwise entries are visited from first to last.
      /// </summary>
      void DisposeCleanUpList()
      {
         System.Collections.Generic.LinkedList<object>.Enumerator e = _clean_up_list.GetEnumerator();
         if (e.MoveNext())
         {
            do
            {
               // The as cast yields null both for null entries and for objects without
               // IDisposable, and the null check skips both.
               System.IDisposable disposable = e.Current as System.IDisposable;
               if (disposable != null)
                  disposable.Dispose();
            }
            while (e.MoveNext());
         }
      }
      /// <summary>
      /// Only the disposing_ == true path does any work; a call with false releases nothing.
      /// </summary>
      protected virtual void Dispose([MarshalAs( UnmanagedType.U1)]bool disposing_) 
      {
         if (disposing_)
            DisposeCleanUpList();
      }
      /// <summary>
      /// The public entry point of the pattern: disposes the list, then tells the GC that no
      /// finalization is needed for this instance.
      /// </summary>
      public void Dispose() 
      {
         Dispose(true);
         System.GC.SuppressFinalize(this);
      }
   }

   /// <summary>
   /// Holds a raw native pointer, and every release path in the class passes that pointer to
   /// Module1.vd.
   /// </summary>
   class NativePointerHandle
      : context_node_base
      , System.IDisposable
   {

      /// <summary>
      /// Both branches end in the same call: true calls Module1.vd directly and false goes through
      /// FinalizePointer, so the disposing_ flag does not change what happens.
      /// </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected unsafe virtual   void Dispose([MarshalAs( UnmanagedType.U1)]bool disposing_)
      {
         if ( disposing_ )
         {
            Module1.vd(_ptr);
         }
         else
         {
            FinalizePointer();
         }
      }
      public void Dispose()
      {
         Dispose(true);
         System.GC.SuppressFinalize(this);
      }
      /// <summary>
      /// The pointer handed to Module1.vd by Dispose, DestroyPointer and FinalizePointer.
      /// </summary>
      private unsafe sbyte* _ptr;
      /// <summary>
      /// Makes the same call as FinalizePointer and the disposing branch of Dispose.
      /// </summary>
      private unsafe void DestroyPointer()
      {
          Module1.vd(_ptr);
      }
      private unsafe void FinalizePointer()
      {
          Module1.vd(_ptr);
      }
   }

   /// <summary>
   /// Copies a managed string into unmanaged memory as a null-terminated UTF-16 string, gives the
   /// caller a pointer to it, and frees that memory on Dispose.
   /// </summary>
   class UnicodeStringHandle
      : context_node_base
      , System.IDisposable
   {
      private System.IntPtr _ip;
      /// <summary>
      /// StringToHGlobalUni allocates (length + 1) * 2 bytes, so "abc" takes 8 bytes including the
      /// terminator; for a null string it returns IntPtr.Zero, and *_to_object becomes null.
      /// _to_object must point to writable storage, and the pointer written there is valid only
      /// until this handle is disposed.
      /// </summary>
      public unsafe UnicodeStringHandle(char** _to_object,  string _from_object)
      {
         _ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
         *_to_object = (char*)_ip.ToPointer();
      }
      void Destroy()
      {
         FreeMemory();
      }
      void FreeMemory()
      {
         // The zero check covers the null-string case, where nothing was allocated and FreeHGlobal
         // must not be called.
         if (_ip != System.IntPtr.Zero)
         {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
         }
      }

      /// <summary>
      /// Both branches call FreeMemory, so the result is the same whichever flag is passed.
      /// </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected virtual   void Dispose([MarshalAs( UnmanagedType.U1)]bool disposing_)
      {
         if ( disposing_ )
         {
            FreeMemory();
         }
         else
         {
            FreeMemory();
         }
      }
      /// <summary>
      /// Frees the unmanaged copy, then suppresses finalization for this instance.
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
         System.GC.SuppressFinalize(this);
      }
   }
   #endregion
}

namespace BncsClientLibrary
{
   #region BncsClientLibrary
   public unsafe partial class BncsClient
      : System.IDisposable
   {
      #region delegates
      /// <summary>
      /// Each *Unmanaged delegate takes raw IntPtr or native-enum values; the matching managed
      /// delegate takes string or RedundancyState, and the private *Received methods do the
      /// conversion between them.
      /// </summary>
      public delegate void VoidDelegate();
      public delegate void InfoRevertiveDelegateUnmanaged(uint device, uint index, System.IntPtr value);
      public delegate void InfoRevertiveDelegate(uint device, uint index, string value);
      public delegate void RouterRevertiveDelegate(uint device, uint index, int info);
      public delegate void GPIRevertiveDelegate(uint device, uint index, [MarshalAs( UnmanagedType.U1)]bool state);
      public delegate void DatabaseChangeDelegate(uint device, uint index, int database);
      /// <summary>
      /// The native redundancyState is turned into RedundancyState in DeviceModeReceived by a plain
      /// numeric cast.
      /// </summary>
      public delegate void DeviceModeDelegateUnmanaged(uint device, uint index, ClientInterop.redundancyState state);
      public delegate void DeviceModeDelegate(uint device, uint index, RedundancyState state);
      public delegate void DeviceMessageDelegateUnmanaged(int workstation, uint device, System.IntPtr message, int reference);
      public delegate void DeviceMessageDelegate(int workstation, uint device, string message, int reference);
      public delegate void PollErrorDelegate(uint device, uint slot);
      public delegate void SerialNumberErrorDelegate(int workstation, uint device);
      public delegate void ConfigChangeMessageDelegateUnmanaged(System.IntPtr message);
      public delegate void ConfigChangeMessageDelegate(string message);
      #endregion

      #region delegate instances
      /// <summary>
      /// Every event below follows this pattern: a private delegate field plus add and remove
      /// accessors marked Synchronized, which lock on this instance so that concurrent subscribe
      /// and unsubscribe calls are serialized.
      /// </summary>
      VoidDelegate connectedEventHandler;
      public event VoidDelegate ConnectedEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         // Delegate.Combine with a null field just returns value, so the first subscriber sets the
         // field directly.
         connectedEventHandler = (VoidDelegate)System.Delegate.Combine(connectedEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         // Delegate.Remove returns null once the last handler is removed, which the raise_ methods
         // treat as having no subscribers.
         connectedEventHandler = (VoidDelegate)System.Delegate.Remove(connectedEventHandler, value);
         }
      }
      VoidDelegate disconnectedEventHandler;
      public event VoidDelegate DisconnectedEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         disconnectedEventHandler = (VoidDelegate)System.Delegate.Combine(disconnectedEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         disconnectedEventHandler = (VoidDelegate)System.Delegate.Remove(disconnectedEventHandler, value);
         }
      }

      InfoRevertiveDelegate infoRevertiveEventHandler;
      public event InfoRevertiveDelegate InfoRevertiveEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         infoRevertiveEventHandler = (InfoRevertiveDelegate)System.Delegate.Combine(infoRevertiveEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         infoRevertiveEventHandler = (InfoRevertiveDelegate)System.Delegate.Remove(infoRevertiveEventHandler, value);
         }
      }
      RouterRevertiveDelegate routerRevertiveEventHandler;
      public event RouterRevertiveDelegate RouterRevertiveEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         routerRevertiveEventHandler = (RouterRevertiveDelegate)System.Delegate.Combine(routerRevertiveEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         routerRevertiveEventHandler = (RouterRevertiveDelegate)System.Delegate.Remove(routerRevertiveEventHandler, value);
         }
      }
      GPIRevertiveDelegate gpiRevertiveEventHandler;
      public event GPIRevertiveDelegate GPIRevertiveEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         gpiRevertiveEventHandler = (GPIRevertiveDelegate)System.Delegate.Combine(gpiRevertiveEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         gpiRevertiveEventHandler = (GPIRevertiveDelegate)System.Delegate.Remove(gpiRevertiveEventHandler, value);
         }
      }
      DatabaseChangeDelegate databaseChangeEventHandler;
      public event DatabaseChangeDelegate DatabaseChangeEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         databaseChangeEventHandler = (DatabaseChangeDelegate)System.Delegate.Combine(databaseChangeEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         databaseChangeEventHandler = (DatabaseChangeDelegate)System.Delegate.Remove(databaseChangeEventHandler, value);
         }
      }

      DeviceModeDelegate deviceModeEventHandler;
      public event DeviceModeDelegate DeviceModeEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         deviceModeEventHandler = (DeviceModeDelegate)System.Delegate.Combine(deviceModeEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         deviceModeEventHandler = (DeviceModeDelegate)System.Delegate.Remove(deviceModeEventHandler, value);
         }
      }

      DeviceMessageDelegate deviceMessageEventHandler;
      public event DeviceMessageDelegate DeviceMessageEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         deviceMessageEventHandler = (DeviceMessageDelegate)System.Delegate.Combine(deviceMessageEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         deviceMessageEventHandler = (DeviceMessageDelegate)System.Delegate.Remove(deviceMessageEventHandler, value);
         }
      }

      PollErrorDelegate pollErrorEventHandler;
      public event PollErrorDelegate PollErrorEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         pollErrorEventHandler = (PollErrorDelegate)System.Delegate.Combine(pollErrorEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         pollErrorEventHandler = (PollErrorDelegate)System.Delegate.Remove(pollErrorEventHandler, value);
         }
      }
      SerialNumberErrorDelegate serialNumberErrorEventHandler;
      public event SerialNumberErrorDelegate SerialNumberErrorEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         serialNumberErrorEventHandler = (SerialNumberErrorDelegate)System.Delegate.Combine(serialNumberErrorEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         serialNumberErrorEventHandler = (SerialNumberErrorDelegate)System.Delegate.Remove(serialNumberErrorEventHandler, value);
         }
      }

      ConfigChangeMessageDelegate configChangeMessageEventHandler;
      public event ConfigChangeMessageDelegate ConfigChangeMessageEvent
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add
         {
         configChangeMessageEventHandler = (ConfigChangeMessageDelegate)System.Delegate.Combine(configChangeMessageEventHandler, value);
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove
         {
         configChangeMessageEventHandler = (ConfigChangeMessageDelegate)System.Delegate.Remove(configChangeMessageEventHandler, value);
         }
      }
      #endregion

      #region event handlers
      /// <summary>
      /// Every raise_ method copies the field into a local first, so an unsubscribe that sets the
      /// field to null between the check and the call cannot cause a NullReferenceException.
      /// Handlers run on the calling thread in subscription order; if one throws, the exception
      /// reaches the caller and later handlers do not run.
      /// </summary>
      protected void raise_ConnectedEvent()
      {
         VoidDelegate handler;
         handler = connectedEventHandler;
         if (null != handler)
            handler();
      }
      protected void raise_DisconnectedEvent()
      {
         VoidDelegate handler;
         handler = disconnectedEventHandler;
         if (null != handler)
            handler();
      }
      /// <summary>
      /// value2 can be null when the native pointer was null, because PtrToStringAnsi returns null
      /// for IntPtr.Zero.
      /// </summary>
      protected void raise_InfoRevertiveEvent(uint value0, uint value1, string value2)
      {
         InfoRevertiveDelegate handler;
         handler = infoRevertiveEventHandler;
         if (null != handler)
            handler(value0, value1, value2);
      }
      protected void raise_RouterRevertiveEvent(uint value0, uint value1, int value2)
      {
         RouterRevertiveDelegate handler;
         handler = routerRevertiveEventHandler;
         if (null != handler)
            handler(value0, value1, value2);
      }
      protected void raise_GPIRevertiveEvent(uint value0, uint value1, [MarshalAs( UnmanagedType.U1)]bool value2)
      {
         GPIRevertiveDelegate handler;
         handler = gpiRevertiveEventHandler;
         if (null != handler)
            handler(value0, value1, value2);
      }
      protected void raise_DatabaseChangeEvent(uint value0, uint value1, int value2)
      {
         DatabaseChangeDelegate handler;
         handler = databaseChangeEventHandler;
         if (null != handler)
            handler(value0, value1, value2);
      }
      /// <summary>
      /// Receives the value already cast to RedundancyState by DeviceModeReceived.
      /// </summary>
      protected void raise_DeviceModeEvent(uint value0, uint value1, RedundancyState value2)
      {
         DeviceModeDelegate handler;
         handler = deviceModeEventHandler;
         if (null != handler)
            handler(value0, value1, value2);
      }
      /// <summary>
      /// Argument order is workstation, device, message text, reference, matching
      /// DeviceMessageDelegate.
      /// </summary>
      protected void raise_DeviceMessageEvent(int value0, uint value1, string value2, int value3)
      {
         DeviceMessageDelegate handler;
         handler = deviceMessageEventHandler;
         if (null != handler)
            handler(value0, value1, value2, value3);
      }
      protected void raise_PollErrorEvent(uint value0, uint value1)
      {
         PollErrorDelegate handler;
         handler = pollErrorEventHandler;
         if (null != handler)
            handler(value0, value1);
      }
      protected void raise_SerialNumberErrorEvent(int value0, uint value1)
      {
         SerialNumberErrorDelegate handler;
         handler = serialNumberErrorEventHandler;
         if (null != handler)
            handler(value0, value1);
      }
      protected void raise_ConfigChangeMessageEvent(string value0)
      {
         ConfigChangeMessageDelegate handler;
         handler = configChangeMessageEventHandler;
         if (null != handler)
            handler(value0);
      }
      #endregion

      #region BncsClient
      unsafe ccClient* c;
      unsafe unmanagedCallbacks* u;

      System.Runtime.InteropServices.GCHandle irgh, cgh, dgh, rrgh, gpigh, dbgh, dmgh, dmsggh, pegh, snegh, ccmgh;

      #region Wrappers
      /// <summary>
      /// Each wrapper passes c first and casts uint arguments to int; in the default unchecked
      /// context, values above int.MaxValue wrap to negative numbers, e.g. 4294967295u becomes -1.
      /// </summary>
      public void cacheEnable([MarshalAs( UnmanagedType.U1)]bool state)
      {
        Module1.uw(c, state);
      }
      public void cacheFlush(uint device)
      {
        Module1.uv(c, (int)device);
      }
      [return: MarshalAs( UnmanagedType.U1)]
      public bool cacheTest(uint device, uint start, uint end)
      {
        return Module1.ut(c, (int)device, (int)start, (int)end);
      }
      public void routerPoll(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.uq(c, (int)device, (int)start, (int)end, now);
      }
      /// <summary>
      /// The overloads without a now argument pass false for it.
      /// </summary>
      public void routerPoll(uint device, uint start, uint end)
      {
        Module1.uq(c, (int)device, (int)start, (int)end, false);
      }
      public void routerQuery(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.up(c, (int)device, (int)start, (int)end, now);
      }
      public void routerQuery(uint device, uint start, uint end)
      {
        Module1.up(c, (int)device, (int)start, (int)end, false);
      }
      /// <summary>
      /// Both routerLock overloads pass a fixed 0 as the last argument, as do the infoLock,
      /// gpiSwitch and gpiLock wrappers.
      /// </summary>
      public void routerLock(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool @lock, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.uo(c, (int)device, (int)start, (int)end, @lock, now, 0);
      }
      public void routerLock(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool @lock)
      {
        Module1.uo(c, (int)device, (int)start, (int)end, @lock, false, 0);
      }
      public void routerFile(uint device)
      {
        Module1.un(c, (int)device);
      }
      public void infoPoll(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.ul(c, (int)device, (int)start, (int)end, now);
      }
      public void infoPoll(uint device, uint start, uint end)
      {
        Module1.ul(c, (int)device, (int)start, (int)end, false);
      }
      public void infoQuery(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.uk(c, (int)device, (int)start, (int)end, now);
      }
      public void infoQuery(uint device, uint start, uint end)
      {
        Module1.uk(c, (int)device, (int)start, (int)end, false);
      }
      public void infoLock(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool @lock, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.uj(c, (int)device, (int)start, (int)end, @lock, now, 0);
      }
      public void infoLock(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool @lock)
      {
        Module1.uj(c, (int)device, (int)start, (int)end, @lock, false, 0);
      }
      /// <summary>
      /// Takes a single index rather than a start and end range.
      /// </summary>
      public void gpiSwitch(uint device, uint index, [MarshalAs( UnmanagedType.U1)]bool state, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.ui(c, (int)device, (int)index, state, now, 0);
      }
      public void gpiSwitch(uint device, uint index, [MarshalAs( UnmanagedType.U1)]bool state)
      {
        Module1.ui(c, (int)device, (int)index, state, false, 0);
      }
      public void gpiFile(uint device)
      {
        Module1.uh(c, (int)device);
      }
      public void gpiLock(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool @lock, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.ug(c, (int)device, (int)start, (int)end, @lock, now, 0);
      }
      public void gpiLock(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool @lock)
      {
        Module1.ug(c, (int)device, (int)start, (int)end, @lock, false, 0);
      }
      public void gpiPoll(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.uf(c, (int)device, (int)start, (int)end, now);
      }
      public void gpiPoll(uint device, uint start, uint end)
      {
        Module1.uf(c, (int)device, (int)start, (int)end, false);
      }
      public void gpiQuery(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool now)
      {
        Module1.ue(c, (int)device, (int)start, (int)end, now);
      }
      public void gpiQuery(uint device, uint start, uint end)
      {
        Module1.ue(c, (int)device, (int)start, (int)end, false);
      }
      /// <summary>
      /// PollType is passed as its int value, so it must have the same numbering as the native
      /// side.
      /// </summary>
      public void revertiveRegister(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool overwrite, PollType pollType)
      {
        Module1.ty(c, (int)device, (int)start, (int)end, overwrite, (int)pollType);
      }
      /// <summary>
      /// Defaults: this overload uses PollType.router, and the three-argument overload also sets
      /// overwrite to true.
      /// </summary>
      public void revertiveRegister(uint device, uint start, uint end, [MarshalAs( UnmanagedType.U1)]bool overwrite)
      {
        Module1.ty(c, (int)device, (int)start, (int)end, overwrite, (int)PollType.router);
      }
      public void revertiveRegister(uint device, uint start, uint end)
      {
        Module1.ty(c, (int)device, (int)start, (int)end, true, (int)PollType.router);
      }
      /// <summary>
      /// The shorter overloads fill the missing bounds with 0: (device, index) passes index as
      /// start and 0 as end, and (device) passes 0 for both.
      /// </summary>
      public void revertiveDeregister(uint device, uint start, uint end)
      {
        Module1.tw(c, (int)device, (int)start, (int)end);
      }
      public void revertiveDeregister(uint device, uint index)
      {
        Module1.tw(c, (int)device, (int)index, 0);
      }
      public void revertiveDeregister(uint device)
      {
        Module1.tw(c, (int)device, 0, 0);
      }
      public void revertiveDeregisterAll()
      {
        Module1.tv(c);
      }
      /// <summary>
      /// IpcType is cast to ClientInterop.ipcType by numeric value, so the members of the two enums
      /// must line up.
      /// </summary>
      [return: MarshalAs( UnmanagedType.U1)]
      public bool connect(IpcType ipc, int ipcOptions)
      {
        return Module1.tu(c, (ClientInterop.ipcType)ipc, ipcOptions);
      }
      [return: MarshalAs( UnmanagedType.U1)]
      public bool connect(IpcType ipc)
      {
        return Module1.tu(c, (ClientInterop.ipcType)ipc, 0);
      }
      /// <summary>
      /// Defaults to IpcType.winStd with options 0.
      /// </summary>
      [return: MarshalAs( UnmanagedType.U1)]
      public bool connect()
      {
        return Module1.tu(c, (ClientInterop.ipcType)IpcType.winStd, 0);
      }
      [return: MarshalAs( UnmanagedType.U1)]
      public bool isConnected()
      {
        return Module1.tt(c);
      }
      [return: MarshalAs( UnmanagedType.U1)]
      public bool disconnect()
      {
        return Module1.ts(c);
      }
      public void writeEnable([MarshalAs( UnmanagedType.U1)]bool enable)
      {
        Module1.tr(c, enable);
      }
      [return: MarshalAs( UnmanagedType.U1)]
      public bool isWriteEnabled()
      {
        return Module1.tq(c);
      }
      public void setCloseHostOnExit([MarshalAs( UnmanagedType.U1)]bool close)
      {
        Module1.tp(c, close);
      }
      /// <summary>
      /// The overload without an argument passes false, the same as setCloseHostOnExit(false).
      /// </summary>
      public void setCloseHostOnExit()
      {
        Module1.tp(c, false);
      }
      public void resetCounters()
      {
        Module1.tn(c);
      }
      public void sendBufferCommands()
      {
        Module1.tk(c);
      }
      public void registerForNetMessage()
      {
        Module1.tj(c);
      }
      public void deregisterForNetMessage()
      {
        Module1.ti(c);
      }
      public void flushDatabaseCache(uint device)
      {
        Module1.tg(c, (int)device);
      }
      /// <summary>
      /// The overload without an argument passes device 0.
      /// </summary>
      public void flushDatabaseCache()
      {
        Module1.tg(c, 0);
      }
      /// <summary>
      /// The max* methods return the native uint result unchanged.
      /// </summary>
      public uint maxDevices()
      {
        return Module1.tf(c);
      }
      public uint maxSources()
      {
        return Module1.te(c);
      }
      public uint maxIndexes()
      {
        return Module1.td(c);
      }
      public uint maxDatabases()
      {
        return Module1.tc(c);
      }
      public uint maxString()
      {
        return Module1.tb(c);
      }
      #endregion

      #region BridgeCallbacks
      /// <summary>
      /// Each private *Received method has the signature of one delegate above and forwards to the
      /// matching raise_ method, converting arguments where the types differ.
      /// </summary>
      void ConnectedReceived()
      {
         raise_ConnectedEvent();
      }
      void DisconnectedReceived()
      {
         raise_DisconnectedEvent();
      }

      /// <summary>
      /// PtrToStringAnsi copies the bytes up to the first null into a new string, using the system
      /// ANSI code page, so the native buffer only has to stay valid for this call; a null pointer
      /// gives a null string.
      /// </summary>
      void InfoRevertiveReceived(uint device, uint slot, System.IntPtr value)
      {
         string m_value = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(value);
         raise_InfoRevertiveEvent(device, slot, m_value);
      }

      /// <summary>
      /// The native dest and source values arrive in the event as index and info.
      /// </summary>
      void RouterRevertiveReceived(uint device, uint dest, int source)
      {
         raise_RouterRevertiveEvent(device, dest, source);
      }

      void GPIRevertiveReceived(uint device, uint index, [MarshalAs( UnmanagedType.U1)]bool state)
      {
         raise_GPIRevertiveEvent(device, index, state);
      }

      void DatabaseChangeReceived(uint device, uint index, int database)
      {
         raise_DatabaseChangeEvent(device, index, database);
      }

      /// <summary>
      /// The numeric cast does not check the value, so a value with no matching RedundancyState
      /// member is passed on unchanged instead of throwing.
      /// </summary>
      void DeviceModeReceived(uint device, uint index, ClientInterop.redundancyState state)
      {
         raise_DeviceModeEvent(device, index, (RedundancyState)state);
      }

      /// <summary>
      /// Only the message pointer is converted; the workstation, device and reference values pass
      /// through unchanged.
      /// </summary>
      void DeviceMessageReceived(int workstation, uint device, System.IntPtr message, int reference)
      {
         string m_message = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(message);
         raise_DeviceMessageEvent(workstation, device, m_message, reference);
      }

      void PollErrorReceived(uint device, uint slot)
      {
         raise_PollErrorEvent(device, slot);
      }

      void SerialNumberErrorReceived(int workstation, uint device)
      {
         raise_SerialNumberErrorEvent(workstation, device);
      }

      /// <summary>
      /// Gives a null string to handlers when the pointer is null.
      /// </summary>
      void ConfigChangeMessageReceived(System.IntPtr message)
      {
         string m_message = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(message);
         raise_ConfigChangeMessageEvent(m_message);
      }
      #endregion

      #region Destructors
      /// <summary>
      /// Only the disposing_ == true path calls Destroy; a call with false does nothing.
      /// </summary>
      protected virtual void Dispose([MarshalAs( UnmanagedType.U1)]bool disposing_) 
      {
         if (disposing_)
            Destroy();
      }
      /// <summary>
      /// Runs Destroy once through Dispose(true), then suppresses finalization for this instance.
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
         System.GC.SuppressFinalize(this);
      }
      #endregion
      #endregion
   }
   #endregion
}

namespace std
{
   #region std
   /// <summary>
   /// A 24-byte block with no declared fields; the code below reaches into it only by raw byte
   /// offsets and by passing its address to Module1 functions.
   /// </summary>
   [StructLayout( LayoutKind.Sequential , Size = 24), System.Runtime.CompilerServices.NativeCppClass, System.Runtime.CompilerServices.UnsafeValueType]
   struct NativeVectorBuffer
   {
      /// <summary>
      /// Zeroes the two 32-bit ints at byte offsets 16 and 20 (the last 8 bytes of the block)
      /// before the two calls, so those calls see zeros there instead of leftover memory. Both
      /// pointers must refer to full 24-byte blocks.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public static unsafe void InitializeFrom(NativeVectorBuffer* _this_object_, NativeVectorBuffer* _from_object_)
      {
         *(int *)((nint)_this_object_ + 16) = 0 ;
         *(int *)((nint)_this_object_ + 20) = 0 ;
         Module1.ov(_this_object_, false, 0);
         Module1.ot(_this_object_, _from_object_, 0, uint.MaxValue);
      }
      /// <summary>
      /// Passes true as the flag to the same Module1.ov function that InitializeFrom calls with
      /// false.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public static unsafe void Release(NativeVectorBuffer* _this_object_)
      {
         Module1.ov(_this_object_, true, 0);
      }
   }
   #endregion
}
