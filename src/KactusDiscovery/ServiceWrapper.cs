/*
 * Builds net.tcp WCF channels with no transport security and replaces the serializer behavior on
 * every operation of an endpoint. ServiceWrapper creates a ChannelFactory for the address, runs
 * KnownTypesBehavior.Apply on its endpoint, and only then calls CreateChannel, exposing the result
 * as Channel. Apply works on any endpoint description, so the same swap can be made on a host's
 * endpoint before it opens.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the service at net.tcp://{server}/{service}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + server + "/" + service);
            // This must come before CreateChannel, because the factory's endpoint description is
            // fixed once the factory opens.
            KnownTypesBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Mono does not hand [ServiceKnownType] to the serializers of synchronous operations; this one does.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The knownTypes argument is dropped in favour of the list gathered on this
            // operation's description.
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                // Removing the stock behavior first means only the replacement builds this
                // operation's serializers.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
