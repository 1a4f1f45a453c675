// Stand-in for the maker's GrpcServiceProvider.GrpcService_Provider: opens the
// gRPC channel to the Camera Control core service and hands out its client.
using System;
using Grpc.Net.Client;
using Zendeza.Framework.Interfaces.CameraControl;

namespace GrpcServiceProvider
{
    public class GrpcService_Provider : IDisposable
    {
        private readonly GrpcChannel _channel;

        /// <param name="address">"ip:port" of the core service, without a scheme.</param>
        public GrpcService_Provider(string address)
        {
            _channel = GrpcChannel.ForAddress("http://" + address);
        }

        public GrpcCameraControlManagement.GrpcCameraControlManagementClient GetCameraControlClient()
        {
            return new GrpcCameraControlManagement.GrpcCameraControlManagementClient(_channel);
        }

        public void Dispose()
        {
            _channel.Dispose();
        }
    }
}
