/*
 * Tests that a service-agent factory resolved from Unity returns agents which send SOAP calls to a
 * registered service path under a given server URL. It also checks that agents are cached per URL
 * and that unregistered contracts are refused. A one-shot HttpListener on a free loopback port
 * acts as the server and records what the agent sent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using Velrevio.Communications;
using Velrevio.Communications.Client;
using Xunit;

namespace Velrevio.Tests
{
    [Collection("App.config")]
    public class ServiceAgentFactoryTests
    {
        /// <summary>
        /// Each call builds a new container, so tests never share cached agents;
        /// "UpdateService.svc" is the relative path the first test expects as "/UpdateService.svc".
        /// </summary>
        private static ServiceAgentFactory NewFactory()
        {
            var container = new UnityContainer();
            container.RegisterType<IServiceAgentFactory, ServiceAgentFactory>(new ContainerControlledLifetimeManager());
            var factory = (ServiceAgentFactory)container.Resolve<IServiceAgentFactory>();
            factory.RegisterServiceAgent<IUpdateService, UpdateServiceAgent, ChannelFactory<IUpdateServiceChannel>>("UpdateService.svc");
            return factory;
        }

        [Fact]
        public void AgentCallsTheServiceUnderTheServerUrl()
        {
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            string path = null, action = null;
            // Serves exactly one request, records its path and SOAPAction header, then answers
            // with a fixed GetServerVersion response carrying "2.5.1".
            var server = Task.Run(() =>
            {
                var context = listener.GetContext();
                path = context.Request.Url.AbsolutePath;
                action = context.Request.Headers["SOAPAction"];
                // The request body is read to its end before the reply is written.
                new StreamReader(context.Request.InputStream).ReadToEnd();
                var reply = Encoding.UTF8.GetBytes(
                    "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                    "<GetServerVersionResponse xmlns=\"http://tempuri.org/\"><GetServerVersionResult>2.5.1</GetServerVersionResult></GetServerVersionResponse>" +
                    "</s:Body></s:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });
            try
            {
                var service = NewFactory().GetService<IUpdateService>($"http://127.0.0.1:{port}");

                Assert.IsType<UpdateServiceAgent>(service);
                Assert.Equal("2.5.1", service.GetServerVersion());
                // Path and action are set on the server task, so the test waits for it, up to 5000
                // ms, before checking them.
                server.Wait(5000);
                Assert.Equal("/UpdateService.svc", path);
                Assert.Contains("IUpdateService/GetServerVersion", action);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void AgentsAreCachedPerServerUrl()
        {
            var factory = NewFactory();
            var first = factory.GetService<IUpdateService>("http://127.0.0.1:1/a");

            // Same URL with credentials added still yields the same instance; only a different URL
            // gives a new agent.
            Assert.Same(first, factory.GetService<IUpdateService>("http://127.0.0.1:1/a", new NetworkCredential("u", "p")));
            Assert.NotSame(first, factory.GetService<IUpdateService>("http://127.0.0.1:1/b"));
        }

        [Fact]
        public void UnregisteredServiceIsRefused()
        {
            // NewFactory registers only IUpdateService.
            Assert.Throws<InvalidOperationException>(() => NewFactory().GetService<IFileTransferService>("http://127.0.0.1:1/"));
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick an unused port, which is read and then released for the
            // HttpListener.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
