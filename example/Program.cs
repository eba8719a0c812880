using BncsClientLibrary;

// A client that switches a GPI and reads two router destinations from the host network
// (here the stand-in host in stubs/ccClient.cs).
using (BncsClient client = new BncsClient())
{
   client.ConnectedEvent += () => System.Console.WriteLine("connected");
   client.GPIRevertiveEvent += (device, index, state) => System.Console.WriteLine("GPI " + device + "/" + index + (state ? " on" : " off"));
   client.RouterRevertiveEvent += (device, dest, source) => System.Console.WriteLine("route " + device + "/" + dest + " from source " + source);
   client.InfoRevertiveEvent += (device, index, text) => System.Console.WriteLine("info " + device + "/" + index + ": " + text);

   client.writeEnable(true);
   client.connect();
   client.revertiveRegister(1, 1, 4, true, PollType.gpi);
   client.revertiveRegister(2, 1, 2);
   client.gpiSwitch(1, 3, true, true);
   Host.route(2, 1, 5);
   client.routerQuery(2, 1, 2, true);
   client.disconnect();
}
