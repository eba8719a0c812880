// Stand-in for the native client layer (ccClient, its callback table and the Module1 functions that
// the managed BncsClient calls) and for the host network of routers, info drivers and GPI devices
// that it talks to. Neither can be had here: Host keeps the whole network in memory in this process,
// and calls each client back synchronously on the calling thread.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ClientInterop
{
   public enum ipcType
   {
      winStd
   }

   public enum redundancyState
   {
      active,
      standby
   }
}

#region ccClient
/// <summary>
/// Holds a GCHandle, as IntPtr, to the stand-in's state of this client.
/// </summary>
struct ccClient
{
   public System.IntPtr state;
}

/// <summary>
/// One function pointer for each bridge method of BncsClient, with its native signature.
/// </summary>
struct unmanagedCallbacks
{
   public System.IntPtr connected, disconnected, infoRevertive, routerRevertive, gpiRevertive, databaseChange, deviceMode, deviceMessage, pollError, serialNumberError, configChangeMessage;
}
#endregion

#region Host
/// <summary>
/// The host network. Slots are kept per kind (router, info, gpi, as PollType numbers them), device
/// and index, both from 1; an empty slot holds its kind's value in none.
/// </summary>
public static unsafe class Host
{
   internal const int router = 0, info = 1, gpi = 2;
   internal const int maxDevices = 1000, maxSources = 4096, maxIndexes = 4096, maxDatabases = 10, maxString = 256;
   static readonly object[] none = { 0, "", false };
   static readonly Dictionary<(int kind, int device, int index), object> values = new Dictionary<(int kind, int device, int index), object>();
   internal static readonly HashSet<(int kind, int device, int index)> locked = new HashSet<(int kind, int device, int index)>();
   internal static readonly List<Client> clients = new List<Client>();

   internal sealed class Client
   {
      public unmanagedCallbacks* u;
      public bool connected, writeEnabled, cacheEnabled, netMessages, closeHostOnExit;
      public int sent, received;
      public readonly HashSet<(int kind, int device, int index)> registered = new HashSet<(int kind, int device, int index)>();
      public readonly HashSet<(int device, int index)> noted = new HashSet<(int device, int index)>();
      public readonly HashSet<(int device, int index, int database)> databases = new HashSet<(int device, int index, int database)>();
      public readonly List<System.Action> buffer = new List<System.Action>();
   }

   #region network
   public static void route(int device, int dest, int source)
   {
      if (source <= maxSources)
         change(router, device, dest, source);
   }
   public static void infoWrite(int device, int index, string text)
   {
      change(info, device, index, text.Length > maxString ? text.Substring(0, maxString) : text);
   }
   public static void deviceMode(int device, int index, ClientInterop.redundancyState state)
   {
      foreach (Client cl in connectedClients())
         ((delegate* unmanaged<uint, uint, ClientInterop.redundancyState, void>)cl.u->deviceMode)((uint)device, (uint)index, state);
   }
   public static void databaseChange(int device, int index, int database)
   {
      foreach (Client cl in connectedClients())
      {
         cl.databases.Add((device, index, database));
         ((delegate* unmanaged<uint, uint, int, void>)cl.u->databaseChange)((uint)device, (uint)index, database);
      }
   }
   public static void deviceMessage(int workstation, int device, string message, int reference)
   {
      foreach (Client cl in connectedClients().Where(cl => cl.netMessages))
         withText(message, text => ((delegate* unmanaged<int, uint, System.IntPtr, int, void>)cl.u->deviceMessage)(workstation, (uint)device, text, reference));
   }
   public static void configChange(string message)
   {
      foreach (Client cl in connectedClients())
         withText(message, text => ((delegate* unmanaged<System.IntPtr, void>)cl.u->configChangeMessage)(text));
   }
   public static void serialNumberError(int workstation, int device)
   {
      foreach (Client cl in connectedClients())
         ((delegate* unmanaged<int, uint, void>)cl.u->serialNumberError)(workstation, (uint)device);
   }
   #endregion

   #region slots
   internal static bool inRange(int device, int index)
   {
      return device >= 1 && device <= maxDevices && index >= 1 && index <= maxIndexes;
   }

   /// <summary>
   /// An unlocked slot in range takes the value, and the registered clients are told.
   /// </summary>
   internal static void change(int kind, int device, int index, object value)
   {
      if (!inRange(device, index) || locked.Contains((kind, device, index)))
         return;
      if (value.Equals(none[kind]))
         values.Remove((kind, device, index));
      else
         values[(kind, device, index)] = value;
      report(kind, device, index, null);
   }

   /// <summary>
   /// The indexes of a device whose slots of that kind hold a value, in order.
   /// </summary>
   internal static int[] held(int kind, int device)
   {
      return values.Keys.Where(k => k.kind == kind && k.device == device).Select(k => k.index).OrderBy(i => i).ToArray();
   }

   /// <summary>
   /// Sends a slot's value to one client, or, where to is null, to every connected client registered
   /// for it.
   /// </summary>
   internal static void report(int kind, int device, int index, Client to)
   {
      foreach (Client cl in to != null ? new List<Client> { to } : connectedClients().Where(cl => cl.registered.Contains((kind, device, index))).ToList())
      {
         object value;
         if (!values.TryGetValue((kind, device, index), out value))
            value = none[kind];
         cl.received++;
         if (cl.cacheEnabled)
            cl.noted.Add((device, index));
         if (kind == router)
            ((delegate* unmanaged<uint, uint, int, void>)cl.u->routerRevertive)((uint)device, (uint)index, (int)value);
         else if (kind == gpi)
            ((delegate* unmanaged<uint, uint, byte, void>)cl.u->gpiRevertive)((uint)device, (uint)index, (bool)value ? (byte)1 : (byte)0);
         else
            withText((string)value, text => ((delegate* unmanaged<uint, uint, System.IntPtr, void>)cl.u->infoRevertive)((uint)device, (uint)index, text));
      }
   }

   internal static void pollError(Client cl, int device, int slot)
   {
      ((delegate* unmanaged<uint, uint, void>)cl.u->pollError)((uint)device, (uint)slot);
   }
   #endregion

   #region clients
   internal static List<Client> connectedClients()
   {
      return clients.FindAll(cl => cl.connected);
   }

   internal static void connect(Client cl)
   {
      cl.connected = true;
      ((delegate* unmanaged<void>)cl.u->connected)();
   }

   internal static bool disconnect(Client cl)
   {
      if (!cl.connected)
         return false;
      cl.connected = false;
      ((delegate* unmanaged<void>)cl.u->disconnected)();
      return true;
   }

   /// <summary>
   /// The client leaves the host; one that set closeHostOnExit closes it, so every other client is
   /// disconnected and every slot emptied.
   /// </summary>
   internal static void leave(Client cl)
   {
      clients.Remove(cl);
      if (!cl.closeHostOnExit)
         return;
      values.Clear();
      locked.Clear();
      foreach (Client other in connectedClients())
         disconnect(other);
   }

   /// <summary>
   /// Hands the native text, an ANSI copy, to the call, and frees it after.
   /// </summary>
   static void withText(string value, System.Action<System.IntPtr> call)
   {
      System.IntPtr text = Marshal.StringToHGlobalAnsi(value);
      try
      {
         call(text);
      }
      finally
      {
         Marshal.FreeHGlobal(text);
      }
   }
   #endregion
}
#endregion

#region Module1
internal static unsafe class Module1
{
   #region operator new and delete
   public static void* vn(uint size)
   {
      // The block is zeroed before it is returned, unlike C++ operator new, which leaves new
      // memory uninitialized.
      void* block = (void*)Marshal.AllocHGlobal((int)size);
      new System.Span<byte>(block, (int)size).Clear();
      return block;
   }
   public static void vd(void* p)
   {
      Marshal.FreeHGlobal((System.IntPtr)p);
   }
   #endregion

   #region client
   static Host.Client of(ccClient* c)
   {
      return (Host.Client)GCHandle.FromIntPtr(c->state).Target;
   }
   public static void vc(ccClient* c, unmanagedCallbacks* u)
   {
      Host.Client cl = new Host.Client();
      cl.u = u;
      c->state = GCHandle.ToIntPtr(GCHandle.Alloc(cl));
      Host.clients.Add(cl);
   }
   public static void vb(ccClient* c)
   {
      GCHandle handle = GCHandle.FromIntPtr(c->state);
      Host.leave((Host.Client)handle.Target);
      handle.Free();
   }
   public static bool tu(ccClient* c, ClientInterop.ipcType ipc, int options)
   {
      if (ipc != ClientInterop.ipcType.winStd)
         return false;
      Host.connect(of(c));
      return true;
   }
   public static bool tt(ccClient* c)
   {
      return of(c).connected;
   }
   public static bool ts(ccClient* c)
   {
      return Host.disconnect(of(c));
   }
   public static void tr(ccClient* c, bool enable)
   {
      of(c).writeEnabled = enable;
   }
   public static bool tq(ccClient* c)
   {
      return of(c).writeEnabled;
   }
   public static void tp(ccClient* c, bool close)
   {
      of(c).closeHostOnExit = close;
   }
   public static void tn(ccClient* c)
   {
      Host.Client cl = of(c);
      cl.sent = 0;
      cl.received = 0;
   }
   #endregion

   #region commands
   /// <summary>
   /// A command goes to the host now, or waits in the client until tk; a client that is not
   /// connected drops it.
   /// </summary>
   static void send(Host.Client cl, bool now, System.Action command)
   {
      if (now)
         run(cl, command);
      else
         cl.buffer.Add(command);
   }
   static void run(Host.Client cl, System.Action command)
   {
      if (!cl.connected)
         return;
      cl.sent++;
      command();
   }
   public static void tk(ccClient* c)
   {
      Host.Client cl = of(c);
      System.Action[] commands = cl.buffer.ToArray();
      cl.buffer.Clear();
      foreach (System.Action command in commands)
         run(cl, command);
   }

   /// <summary>
   /// Sends a command over the slots start to end; a slot out of the host's range comes back to the
   /// client as a poll error.
   /// </summary>
   static void slots(ccClient* c, int device, int start, int end, bool now, System.Action<Host.Client, int> each)
   {
      Host.Client cl = of(c);
      send(cl, now, () =>
      {
         for (int index = start; index <= end; index++)
         {
            if (Host.inRange(device, index))
               each(cl, index);
            else
               Host.pollError(cl, device, index);
         }
      });
   }
   static void poll(ccClient* c, int kind, int device, int start, int end, bool now)
   {
      slots(c, device, start, end, now, (cl, index) => Host.report(kind, device, index, null));
   }
   static void query(ccClient* c, int kind, int device, int start, int end, bool now)
   {
      slots(c, device, start, end, now, (cl, index) => Host.report(kind, device, index, cl));
   }
   static void lockSlots(ccClient* c, int kind, int device, int start, int end, bool @lock, bool now)
   {
      if (of(c).writeEnabled)
         slots(c, device, start, end, now, (cl, index) =>
         {
            if (@lock)
               Host.locked.Add((kind, device, index));
            else
               Host.locked.Remove((kind, device, index));
         });
   }
   static void file(ccClient* c, int kind, int device)
   {
      Host.Client cl = of(c);
      send(cl, true, () =>
      {
         foreach (int index in Host.held(kind, device))
            Host.report(kind, device, index, cl);
      });
   }

   public static void uq(ccClient* c, int device, int start, int end, bool now)
   {
      poll(c, Host.router, device, start, end, now);
   }
   public static void ul(ccClient* c, int device, int start, int end, bool now)
   {
      poll(c, Host.info, device, start, end, now);
   }
   public static void uf(ccClient* c, int device, int start, int end, bool now)
   {
      poll(c, Host.gpi, device, start, end, now);
   }
   public static void up(ccClient* c, int device, int start, int end, bool now)
   {
      query(c, Host.router, device, start, end, now);
   }
   public static void uk(ccClient* c, int device, int start, int end, bool now)
   {
      query(c, Host.info, device, start, end, now);
   }
   public static void ue(ccClient* c, int device, int start, int end, bool now)
   {
      query(c, Host.gpi, device, start, end, now);
   }
   public static void uo(ccClient* c, int device, int start, int end, bool @lock, bool now, int reserved)
   {
      lockSlots(c, Host.router, device, start, end, @lock, now);
   }
   public static void uj(ccClient* c, int device, int start, int end, bool @lock, bool now, int reserved)
   {
      lockSlots(c, Host.info, device, start, end, @lock, now);
   }
   public static void ug(ccClient* c, int device, int start, int end, bool @lock, bool now, int reserved)
   {
      lockSlots(c, Host.gpi, device, start, end, @lock, now);
   }
   public static void ui(ccClient* c, int device, int index, bool state, bool now, int reserved)
   {
      if (of(c).writeEnabled)
         slots(c, device, index, index, now, (cl, i) => Host.change(Host.gpi, device, i, state));
   }
   public static void un(ccClient* c, int device)
   {
      file(c, Host.router, device);
   }
   public static void uh(ccClient* c, int device)
   {
      file(c, Host.gpi, device);
   }
   #endregion

   #region registration and caches
   public static void ty(ccClient* c, int device, int start, int end, bool overwrite, int pollType)
   {
      Host.Client cl = of(c);
      if (overwrite)
         cl.registered.RemoveWhere(r => r.kind == pollType && r.device == device);
      for (int index = start; index <= end; index++)
         cl.registered.Add((pollType, device, index));
   }
   public static void tw(ccClient* c, int device, int start, int end)
   {
      if (end == 0)
         end = start;
      of(c).registered.RemoveWhere(r => r.device == device && (start == 0 || (r.index >= start && r.index <= end)));
   }
   public static void tv(ccClient* c)
   {
      of(c).registered.Clear();
   }
   public static void uw(ccClient* c, bool state)
   {
      of(c).cacheEnabled = state;
   }
   public static bool ut(ccClient* c, int device, int start, int end)
   {
      Host.Client cl = of(c);
      for (int index = start; index <= end; index++)
         if (!cl.noted.Contains((device, index)))
            return false;
      return true;
   }
   public static void uv(ccClient* c, int device)
   {
      of(c).noted.RemoveWhere(n => n.device == device);
   }
   public static void tj(ccClient* c)
   {
      of(c).netMessages = true;
   }
   public static void ti(ccClient* c)
   {
      of(c).netMessages = false;
   }
   public static void tg(ccClient* c, int device)
   {
      of(c).databases.RemoveWhere(d => device == 0 || d.device == device);
   }
   #endregion

   #region limits
   public static uint tf(ccClient* c)
   {
      return Host.maxDevices;
   }
   public static uint te(ccClient* c)
   {
      return Host.maxSources;
   }
   public static uint td(ccClient* c)
   {
      return Host.maxIndexes;
   }
   public static uint tc(ccClient* c)
   {
      return Host.maxDatabases;
   }
   public static uint tb(ccClient* c)
   {
      return Host.maxString;
   }
   #endregion

   #region native string
   /// <summary>
   /// The 24-byte string: text inline in the first 16 bytes while capacity is 15, else in a block
   /// whose pointer sits at offset 0; length at 16, capacity at 20.
   /// </summary>
   static uint* length(std.NativeVectorBuffer* s)
   {
      return (uint*)((byte*)s + 16);
   }
   static uint* capacity(std.NativeVectorBuffer* s)
   {
      return (uint*)((byte*)s + 20);
   }
   static byte* text(std.NativeVectorBuffer* s)
   {
      return *capacity(s) > 15 ? *(byte**)s : (byte*)s;
   }
   public static void ov(std.NativeVectorBuffer* s, bool built, uint size)
   {
      if (built && *capacity(s) > 15)
         vd(*(byte**)s);
      *capacity(s) = 15;
      *length(s) = size;
      text(s)[size] = 0;
   }
   public static void ot(std.NativeVectorBuffer* s, std.NativeVectorBuffer* from, uint offset, uint count)
   {
      uint n = System.Math.Min(count, *length(from) - offset);
      if (n > *capacity(s))
      {
         byte* block = (byte*)vn(n + 1);
         if (*capacity(s) > 15)
            vd(*(byte**)s);
         *(byte**)s = block;
         *capacity(s) = n;
      }
      System.Buffer.MemoryCopy(text(from) + offset, text(s), n, n);
      text(s)[n] = 0;
      *length(s) = n;
   }
   #endregion
}
#endregion
