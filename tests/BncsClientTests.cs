/*
 * Drives BncsClient through the in-process Host and checks each behaviour by the events it raises.
 * Record turns every event into one line of text. Connected subscribes before connecting and then
 * clears that record, so the opening connected event is never asserted. Take reads and empties a
 * record, so one test can check several stages in turn. Host slots, locks and client list are
 * static, so a value written in one test stays until some test closes the host.
 */
using System.Collections.Generic;
using BncsClientLibrary;
using Xunit;

// The stand-in host is static, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BncsClientLibrary.Tests
{
   /// <summary>
   /// Each test goes through new BncsClient() and the stand-in host, and keeps to its own devices.
   /// </summary>
   public class BncsClientTests
   {
      /// <summary>
      /// Events throw nothing here: an exception cannot cross the native callback.
      /// </summary>
      static List<string> Record(BncsClient client)
      {
         List<string> seen = new List<string>();
         client.ConnectedEvent += () => seen.Add("connected");
         client.DisconnectedEvent += () => seen.Add("disconnected");
         client.RouterRevertiveEvent += (device, dest, source) => seen.Add($"router {device}/{dest} {source}");
         client.InfoRevertiveEvent += (device, index, text) => seen.Add($"info {device}/{index} {text}");
         client.GPIRevertiveEvent += (device, index, state) => seen.Add($"gpi {device}/{index} {state}");
         client.DatabaseChangeEvent += (device, index, database) => seen.Add($"database {device}/{index} {database}");
         client.DeviceModeEvent += (device, index, state) => seen.Add($"mode {device}/{index} {state}");
         client.DeviceMessageEvent += (workstation, device, message, reference) => seen.Add($"message {workstation} {device} {message} {reference}");
         client.PollErrorEvent += (device, slot) => seen.Add($"poll error {device}/{slot}");
         client.SerialNumberErrorEvent += (workstation, device) => seen.Add($"serial {workstation} {device}");
         client.ConfigChangeMessageEvent += message => seen.Add($"config {message}");
         return seen;
      }

      static BncsClient Connected(out List<string> seen)
      {
         BncsClient client = new BncsClient();
         seen = Record(client);
         client.connect();
         seen.Clear();
         return client;
      }

      static string[] Take(List<string> seen)
      {
         string[] taken = seen.ToArray();
         seen.Clear();
         return taken;
      }

      [Fact]
      public void ConnectionConnectsDisconnectsAndRefusesAnUnknownIpcType()
      {
         BncsClient client = new BncsClient();
         List<string> seen = Record(client);
         // (IpcType)1 has no matching ClientInterop value, so the host refuses it, raises no event
         // and leaves the client disconnected; disconnect on a client that is not connected then
         // returns false.
         Assert.False(client.connect((IpcType)1));
         Assert.False(client.isConnected());
         Assert.False(client.disconnect());
         Assert.True(client.connect());
         Assert.True(client.isConnected());
         Assert.True(client.disconnect());
         Assert.False(client.isConnected());
         Assert.True(client.connect(IpcType.winStd));
         // Connecting a client that is already connected succeeds again and raises a second
         // connected event, which the expected list counts.
         Assert.True(client.connect(IpcType.winStd, 0));
         // The expected list ends with no disconnected event: this client never set
         // close-host-on-exit, and a client leaving the host is not disconnected itself.
         client.Dispose();
         Assert.Equal(new[] { "connected", "disconnected", "connected", "connected" }, seen);
      }

      [Fact]
      public void RouterRevertivesReachRegisteredClientsAndAnswerQueries()
      {
         using BncsClient client = Connected(out List<string> seen);
         using BncsClient other = Connected(out List<string> otherSeen);
         client.revertiveRegister(2, 1, 2, true, PollType.router);
         Host.route(2, 1, 5);
         // One past maxSources is not a valid source, so the host drops this route and slot 2/2
         // keeps its empty value 0, as the poll below shows.
         Host.route(2, 2, (int)client.maxSources() + 1);
         Assert.Equal(new[] { "router 2/1 5" }, Take(seen));
         // A poll answers every client registered for the slots, so only client hears it, and the
         // unset slot 2/2 comes back as 0.
         client.routerPoll(2, 1, 2, true);
         Assert.Equal(new[] { "router 2/1 5", "router 2/2 0" }, Take(seen));
         // A query answers only the asking client, though other never registered; routerFile sends
         // only slots that hold a value, so 2/2 is left out and client hears neither.
         other.routerQuery(2, 1, 1, true);
         other.routerFile(2);
         Assert.Equal(new[] { "router 2/1 5", "router 2/1 5" }, otherSeen);
         Assert.Empty(seen);
      }

      [Fact]
      public void InfoRevertivesCarryTheTextCutAtMaxString()
      {
         using BncsClient client = Connected(out List<string> seen);
         client.revertiveRegister(3, 1, 1, true, PollType.info);
         // maxString plus ten chars; the host keeps only the first maxString (Host.maxString is
         // 256), so both the push and the poll carry the cut text.
         string text = new string('x', (int)client.maxString() + 10);
         Host.infoWrite(3, 1, text);
         client.infoPoll(3, 1, 1, true);
         // Info slot 3/2 was never written, so the query returns empty text and the expected line
         // ends in a space.
         client.infoQuery(3, 2, 2, true);
         string cut = "info 3/1 " + text.Substring(0, (int)client.maxString());
         Assert.Equal(new[] { cut, cut, "info 3/2 " }, seen);
      }

      [Fact]
      public void GpiSwitchNeedsWriteEnableAndReachesASecondClient()
      {
         using BncsClient client = Connected(out List<string> seen);
         using BncsClient other = Connected(out List<string> otherSeen);
         other.revertiveRegister(4, 1, 4, true, PollType.gpi);
         Assert.False(client.isWriteEnabled());
         // Without write enable the switch is dropped when it is issued, so slot 4/2 stays off and
         // the poll below reports it as False.
         client.gpiSwitch(4, 2, true, true);
         client.writeEnable(true);
         Assert.True(client.isWriteEnabled());
         client.gpiSwitch(4, 3, true, true);
         // client polls, but only other is registered, so the answer goes to other and not to
         // client.
         client.gpiPoll(4, 2, 2, true);
         Assert.Equal(new[] { "gpi 4/3 True", "gpi 4/2 False" }, otherSeen);
         client.gpiQuery(4, 3, 3, true);
         // Slot 4/3 is the only slot of device 4 holding a value, so gpiFile sends just that one.
         client.gpiFile(4);
         Assert.Equal(new[] { "gpi 4/3 True", "gpi 4/3 True" }, seen);
      }

      [Fact]
      public void LocksRefuseChangesUntilUnlocked()
      {
         using BncsClient client = Connected(out List<string> seen);
         // Issued before writeEnable, this lock is ignored, so router slot 5/2 stays open and
         // takes source 7 below.
         client.routerLock(5, 2, 2, true, true);
         client.writeEnable(true);
         client.routerLock(5, 1, 1, true, true);
         client.infoLock(5, 1, 1, true, true);
         client.gpiLock(5, 1, 1, true, true);
         // Tries to change each locked slot and the open router slot 5/2, then queries them;
         // client is not registered, so only the queries produce lines.
         void Change()
         {
            Host.route(5, 1, 9);
            Host.route(5, 2, 7);
            Host.infoWrite(5, 1, "x");
            client.gpiSwitch(5, 1, true, true);
            client.routerQuery(5, 1, 2, true);
            client.infoQuery(5, 1, 1, true);
            client.gpiQuery(5, 1, 1, true);
         }
         Change();
         // The locked slots keep their empty values (0, empty text, False) while 5/2 shows its
         // change.
         Assert.Equal(new[] { "router 5/1 0", "router 5/2 7", "info 5/1 ", "gpi 5/1 False" }, Take(seen));
         client.routerLock(5, 1, 1, false, true);
         client.infoLock(5, 1, 1, false, true);
         client.gpiLock(5, 1, 1, false, true);
         Change();
         Assert.Equal(new[] { "router 5/1 9", "router 5/2 7", "info 5/1 x", "gpi 5/1 True" }, Take(seen));
      }

      [Fact]
      public void RegistrationOverwritesAndDeregisters()
      {
         using BncsClient client = Connected(out List<string> seen);
         // Routes each destination of device 6 from the source with its own number and writes info
         // slot 6/1; the host reports a write even when the value is unchanged, so every call
         // repeats the lines of the registered slots.
         string[] Touch()
         {
            for (int dest = 1; dest <= 5; dest++)
               Host.route(6, dest, dest);
            Host.infoWrite(6, 1, "i");
            return Take(seen);
         }
         // Registers router slots (the default kind, as the expected lines show) 1 to 3, adds 5
         // without overwriting, and adds info slot 1.
         client.revertiveRegister(6, 1, 3);
         client.revertiveRegister(6, 5, 5, false);
         client.revertiveRegister(6, 1, 1, false, PollType.info);
         Assert.Equal(new[] { "router 6/1 1", "router 6/2 2", "router 6/3 3", "router 6/5 5", "info 6/1 i" }, Touch());
         // Overwrite clears only the router registrations of device 6 before adding 2 and 3; the
         // info registration survives.
         client.revertiveRegister(6, 2, 3, true);
         Assert.Equal(new[] { "router 6/2 2", "router 6/3 3", "info 6/1 i" }, Touch());
         // With no end given, only index 2 is dropped.
         client.revertiveDeregister(6, 2);
         Assert.Equal(new[] { "router 6/3 3", "info 6/1 i" }, Touch());
         client.revertiveRegister(6, 1, 5, true);
         // Deregistration ignores the kind: indexes 2 to 4 of device 6 go whatever they were
         // registered for.
         client.revertiveDeregister(6, 2, 4);
         Assert.Equal(new[] { "router 6/1 1", "router 6/5 5", "info 6/1 i" }, Touch());
         // With only the device given, every registration of device 6 goes, the info one included.
         client.revertiveDeregister(6);
         Assert.Empty(Touch());
         client.revertiveRegister(6, 1, 1);
         client.revertiveDeregisterAll();
         Assert.Empty(Touch());
      }

      [Fact]
      public void BufferedCommandsWaitForSendBufferCommands()
      {
         using BncsClient client = Connected(out List<string> seen);
         Host.route(7, 1, 3);
         // Without now the query waits in the client's buffer, as does the poll with false, so
         // nothing is heard yet.
         client.routerQuery(7, 1, 1);
         client.routerPoll(7, 1, 1, false);
         Assert.Empty(seen);
         // Registered after buffering but before sending: the poll looks for registered clients
         // when it runs, so client hears both the query's and the poll's answer.
         client.revertiveRegister(7, 1, 1);
         client.sendBufferCommands();
         Assert.Equal(new[] { "router 7/1 3", "router 7/1 3" }, Take(seen));
         client.disconnect();
         // A disconnected client drops even an immediate command, so only the disconnected event
         // is recorded.
         client.routerQuery(7, 1, 1, true);
         Assert.Equal(new[] { "disconnected" }, seen);
      }

      [Fact]
      public void CacheNotesTheSlotsThatReachTheClient()
      {
         using BncsClient client = Connected(out List<string> seen);
         // Answered before cacheEnable, so slot 8/1 is never noted.
         client.routerQuery(8, 1, 1, true);
         client.cacheEnable(true);
         Assert.False(client.cacheTest(8, 1, 1));
         client.routerQuery(8, 2, 3, true);
         Assert.True(client.cacheTest(8, 2, 3));
         // cacheTest needs every slot of the range noted, and 8/1 is not.
         Assert.False(client.cacheTest(8, 1, 3));
         // Flushing drops every noted slot of device 8.
         client.cacheFlush(8);
         Assert.False(client.cacheTest(8, 2, 2));
      }

      [Fact]
      public void HostNotificationsReachConnectedClients()
      {
         using BncsClient client = Connected(out List<string> seen);
         using BncsClient idle = new BncsClient();
         List<string> idleSeen = Record(idle);
         Host.deviceMode(9, 1, ClientInterop.redundancyState.standby);
         Host.databaseChange(9, 2, 3);
         // Sent before registerForNetMessage, so this message is not heard, nor is bye after
         // deregistering.
         Host.deviceMessage(1, 9, "unheard", 6);
         client.registerForNetMessage();
         Host.deviceMessage(1, 9, "hello", 7);
         client.deregisterForNetMessage();
         Host.deviceMessage(1, 9, "bye", 8);
         Host.configChange("changed");
         Host.serialNumberError(2, 9);
         // Index maxIndexes+1 (4097) is outside the host's range, so it comes back as a poll error
         // instead of a revertive; device maxDevices+1 (1001) does the same for a query.
         client.infoPoll(9, client.maxIndexes() + 1, client.maxIndexes() + 1, true);
         client.routerQuery(client.maxDevices() + 1, 1, 1, true);
         Assert.Equal(new[] { "mode 9/1 standby", "database 9/2 3", "message 1 9 hello 7", "config changed", "serial 2 9", "poll error 9/4097", "poll error 1001/1" }, seen);
         Assert.Empty(idleSeen);
      }

      [Fact]
      public void CloseHostOnExitDisconnectsTheOthersAndClearsTheHost()
      {
         using BncsClient client = Connected(out List<string> seen);
         Host.route(10, 1, 4);
         // Called with no argument, the setting leaves the host open, as client still being
         // connected after the Dispose shows.
         BncsClient staying = Connected(out _);
         staying.setCloseHostOnExit();
         staying.Dispose();
         Assert.True(client.isConnected());
         BncsClient closing = Connected(out _);
         closing.setCloseHostOnExit(true);
         // Closing the host disconnects every connected client, client included, and empties all
         // slots and locks, so the route to 10/1 is gone and the later query returns 0.
         closing.Dispose();
         Assert.False(client.isConnected());
         client.connect();
         client.routerQuery(10, 1, 1, true);
         Assert.Equal(new[] { "disconnected", "connected", "router 10/1 0" }, seen);
      }
   }
}
