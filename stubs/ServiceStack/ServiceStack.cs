// Stand-in for the three ServiceStack types that the recorder REST data types use
// (src/MelvaDex/Net/MatroxRESTAPI/Types): ServiceStack.Interfaces is not served by the package
// registries here. Only what the project's code reads is kept: the route and verb of a request
// type, the response type it returns, and the status a response may carry.
using System;

namespace ServiceStack
{
    public interface IReturn<TResponse>
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path, string verbs)
        {
            Path = path;
            Verbs = verbs;
        }

        public string Path { get; }

        public string Verbs { get; }
    }

    public class ResponseStatus
    {
    }
}
