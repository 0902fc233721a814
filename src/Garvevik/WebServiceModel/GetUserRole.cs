/*
 * Declares an empty protobuf request typed to return a response that holds a single user role
 * field.
 */
using ProtoBuf;
using ServiceStack.ServiceHost;

namespace Garvevik.WebServiceModel
{
    [ProtoContract]
    public class GetUserRoleRequest : IReturn<GetUserRoleRequestResponse>
    {
    }

    [ProtoContract]
    public class GetUserRoleRequestResponse
    {
        [ProtoMember(1)]
        public UserRole Role { get; set; }
    }

    public enum UserRole
    {
        /// <summary>
        /// First member, so it has value zero and is the enum's default.
        /// </summary>
        Undefined,
        Administrator,
        Operator,
        Observer
    }
}
