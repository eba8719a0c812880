namespace BncsClientLibrary
{
   #region enums
   /// <summary>
   /// connect casts these by value to ClientInterop.ipcType, so the two keep the same numbers.
   /// </summary>
   public enum IpcType
   {
      winStd
   }

   /// <summary>
   /// revertiveRegister passes these by value to the native client.
   /// </summary>
   public enum PollType
   {
      router,
      info,
      gpi
   }

   /// <summary>
   /// DeviceModeReceived casts ClientInterop.redundancyState by value to this.
   /// </summary>
   public enum RedundancyState
   {
      active,
      standby
   }
   #endregion

   public unsafe partial class BncsClient
   {
      #region Constructors
      /// <summary>
      /// Makes the native client and hands it one function pointer for each bridge method. Each
      /// delegate is kept alive by its GCHandle until Destroy frees it.
      /// </summary>
      public BncsClient()
      {
         u = (unmanagedCallbacks*)Module1.vn((uint)sizeof(unmanagedCallbacks));
         u->connected = Keep(new VoidDelegate(ConnectedReceived), out cgh);
         u->disconnected = Keep(new VoidDelegate(DisconnectedReceived), out dgh);
         u->infoRevertive = Keep(new InfoRevertiveDelegateUnmanaged(InfoRevertiveReceived), out irgh);
         u->routerRevertive = Keep(new RouterRevertiveDelegate(RouterRevertiveReceived), out rrgh);
         u->gpiRevertive = Keep(new GPIRevertiveDelegate(GPIRevertiveReceived), out gpigh);
         u->databaseChange = Keep(new DatabaseChangeDelegate(DatabaseChangeReceived), out dbgh);
         u->deviceMode = Keep(new DeviceModeDelegateUnmanaged(DeviceModeReceived), out dmgh);
         u->deviceMessage = Keep(new DeviceMessageDelegateUnmanaged(DeviceMessageReceived), out dmsggh);
         u->pollError = Keep(new PollErrorDelegate(PollErrorReceived), out pegh);
         u->serialNumberError = Keep(new SerialNumberErrorDelegate(SerialNumberErrorReceived), out snegh);
         u->configChangeMessage = Keep(new ConfigChangeMessageDelegateUnmanaged(ConfigChangeMessageReceived), out ccmgh);
         c = (ccClient*)Module1.vn((uint)sizeof(ccClient));
         Module1.vc(c, u);
      }

      static System.IntPtr Keep<T>(T callback, out System.Runtime.InteropServices.GCHandle handle)
         where T : System.Delegate
      {
         handle = System.Runtime.InteropServices.GCHandle.Alloc(callback);
         return System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(callback);
      }
      #endregion

      #region Destructors
      /// <summary>
      /// Drops the native client before the callbacks it may still call are freed.
      /// </summary>
      void Destroy()
      {
         Module1.vb(c);
         Module1.vd(c);
         Module1.vd(u);
         foreach (System.Runtime.InteropServices.GCHandle handle in new[] { cgh, dgh, irgh, rrgh, gpigh, dbgh, dmgh, dmsggh, pegh, snegh, ccmgh })
            handle.Free();
      }
      #endregion
   }
}
