// Stand-in for the Microsoft Graph client library (not served for net48 here). A sign-in/directory service is not
// rebuilt: this plain stand-in keeps a directory (signed-in user, groups, group drives) in memory so that the code
// built on GraphServiceClient runs. Only the members the project calls exist.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly Func<HttpRequestMessage, Task> authenticate;
        public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authenticate) { this.authenticate = authenticate; }
        public Task AuthenticateRequestAsync(HttpRequestMessage request) => authenticate(request);
    }

    public enum GraphErrorCode { AccessDenied, AuthenticationFailure, ItemNotFound }

    public class ServiceException : Exception
    {
        public string Code { get; }
        public ServiceException(GraphErrorCode code, string message) : base(message) { Code = code.ToString(); }
        public bool IsMatch(string errorCode) => string.Equals(Code, errorCode, StringComparison.OrdinalIgnoreCase);
    }

    public class DirectoryObject { public string Id { get; set; } }
    public class User : DirectoryObject { public string DisplayName { get; set; } public string Mail { get; set; } }
    public class Group : DirectoryObject { public string DisplayName { get; set; } public string Mail { get; set; } }
    public class DriveItem { public string Name { get; set; } public string WebUrl { get; set; } }

    /// <summary>The in-memory directory the stand-in answers from.</summary>
    public static class GraphDirectory
    {
        public static User Me { get; set; } = new User { Id = Guid.Empty.ToString(), DisplayName = Environment.UserName, Mail = Environment.UserName + "@localhost" };
        public static List<Group> Groups { get; } = new List<Group>();
        public static List<string> MemberOf { get; } = new List<string>();
        public static Dictionary<string, Dictionary<string, byte[]>> Drives { get; } = new Dictionary<string, Dictionary<string, byte[]>>();
    }

    /// <summary>One page of results; the stand-in returns everything in one page.</summary>
    public class CollectionPage<T> : List<T>
    {
        public CollectionPage(IEnumerable<T> items) : base(items) { }
        /// <summary>
        /// Always null here, because the whole collection comes back in one page; in the library,
        /// NextPageRequest is set while the service has more pages.
        /// </summary>
        public CollectionRequest<T> NextPageRequest => null;
    }

    public interface IGraphServiceGroupsCollectionPage : IList<Group>
    {
        GroupsRequest NextPageRequest { get; }
    }

    internal class GroupsPage : List<Group>, IGraphServiceGroupsCollectionPage
    {
        public GroupsPage(IEnumerable<Group> items) : base(items) { }
        public GroupsRequest NextPageRequest => null;
    }

    public class CollectionRequest<T>
    {
        private readonly GraphServiceClient client;
        private readonly Func<CollectionPage<T>> fetch;
        internal CollectionRequest(GraphServiceClient client, Func<CollectionPage<T>> fetch) { this.client = client; this.fetch = fetch; }
        public async Task<CollectionPage<T>> GetAsync() { await client.Authenticate(); return fetch(); }
    }

    public class GraphServiceClient
    {
        private readonly IAuthenticationProvider provider;
        public GraphServiceClient(IAuthenticationProvider authenticationProvider) { provider = authenticationProvider; }

        /// <summary>
        /// Stands in for sending the request: it checks only that the provider set a non-empty
        /// Authorization parameter, so any token passes, whereas the real service rejects an
        /// invalid one.
        /// </summary>
        internal async Task Authenticate()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "https://graph.invalid/v1.0/");
            await provider.AuthenticateRequestAsync(request);
            if (request.Headers.Authorization == null || string.IsNullOrEmpty(request.Headers.Authorization.Parameter))
            {
                throw new ServiceException(GraphErrorCode.AuthenticationFailure, "No bearer token on the request");
            }
        }

        public MeRequestBuilder Me => new MeRequestBuilder(this);
        public GroupsRequestBuilder Groups => new GroupsRequestBuilder(this);
    }

    public class MeRequestBuilder
    {
        private readonly GraphServiceClient client;
        internal MeRequestBuilder(GraphServiceClient client) { this.client = client; }
        public MeRequest Request() => new MeRequest(client);
        public MemberOfRequestBuilder MemberOf => new MemberOfRequestBuilder(client);
    }

    public class MeRequest
    {
        private readonly GraphServiceClient client;
        internal MeRequest(GraphServiceClient client) { this.client = client; }
        /// <summary>
        /// Answers from GraphDirectory.Me without calling any service.
        /// </summary>
        public async Task<User> GetAsync() { await client.Authenticate(); return GraphDirectory.Me; }
    }

    public class MemberOfRequestBuilder
    {
        private readonly GraphServiceClient client;
        internal MemberOfRequestBuilder(GraphServiceClient client) { this.client = client; }
        public CollectionRequest<DirectoryObject> Request() => new CollectionRequest<DirectoryObject>(client,
            () => new CollectionPage<DirectoryObject>(GraphDirectory.Groups.Where(g => GraphDirectory.MemberOf.Contains(g.Id))));
    }

    public class GroupsRequestBuilder
    {
        private readonly GraphServiceClient client;
        internal GroupsRequestBuilder(GraphServiceClient client) { this.client = client; }
        public GroupsRequest Request() => new GroupsRequest(client);
        public GroupRequestBuilder this[string id] => new GroupRequestBuilder(client, id);
    }

    public class GroupsRequest
    {
        private readonly GraphServiceClient client;
        internal GroupsRequest(GraphServiceClient client) { this.client = client; }
        public async Task<IGraphServiceGroupsCollectionPage> GetAsync() { await client.Authenticate(); return new GroupsPage(GraphDirectory.Groups); }
    }

    public class GroupRequestBuilder
    {
        internal GroupRequestBuilder(GraphServiceClient client, string id) { Drive = new DriveRequestBuilder(client, id); }
        public DriveRequestBuilder Drive { get; }
    }

    public class DriveRequestBuilder
    {
        internal DriveRequestBuilder(GraphServiceClient client, string groupId) { Root = new DriveRootRequestBuilder(client, groupId); }
        public DriveRootRequestBuilder Root { get; }
    }

    public class DriveRootRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string groupId;
        internal DriveRootRequestBuilder(GraphServiceClient client, string groupId) { this.client = client; this.groupId = groupId; }

        /// <summary>
        /// A known group's drive is created empty on first use, and an id not in
        /// GraphDirectory.Groups throws ItemNotFound.
        /// </summary>
        internal Dictionary<string, byte[]> Files()
        {
            if (!GraphDirectory.Groups.Any(g => g.Id == groupId))
            {
                throw new ServiceException(GraphErrorCode.ItemNotFound, "Group " + groupId + " not found");
            }
            if (!GraphDirectory.Drives.TryGetValue(groupId, out var files))
            {
                GraphDirectory.Drives[groupId] = files = new Dictionary<string, byte[]>();
            }
            return files;
        }

        /// <summary>
        /// Name is the whole path given to ItemWithPath and WebUrl points at the graph.invalid
        /// host, whereas the service names an item by its last path segment.
        /// </summary>
        internal DriveItem Item(string name) => new DriveItem { Name = name, WebUrl = "https://graph.invalid/groups/" + groupId + "/drive/root/" + name };

        public DriveItemRequestBuilder ItemWithPath(string path) => new DriveItemRequestBuilder(client, this, path);
        /// <summary>
        /// Lists every stored path of the group's drive in one page, nested ones included, where
        /// the service lists only the root folder's direct children.
        /// </summary>
        public CollectionRequestBuilder<DriveItem> Children => new CollectionRequestBuilder<DriveItem>(client, () => new CollectionPage<DriveItem>(Files().Keys.ToList().Select(Item)));
    }

    public class CollectionRequestBuilder<T>
    {
        private readonly GraphServiceClient client;
        private readonly Func<CollectionPage<T>> fetch;
        internal CollectionRequestBuilder(GraphServiceClient client, Func<CollectionPage<T>> fetch) { this.client = client; this.fetch = fetch; }
        public CollectionRequest<T> Request() => new CollectionRequest<T>(client, fetch);
    }

    public class DriveItemRequestBuilder
    {
        internal DriveItemRequestBuilder(GraphServiceClient client, DriveRootRequestBuilder root, string path) { Content = new DriveItemContentRequestBuilder(client, root, path); }
        public DriveItemContentRequestBuilder Content { get; }
    }

    public class DriveItemContentRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly DriveRootRequestBuilder root;
        private readonly string path;
        internal DriveItemContentRequestBuilder(GraphServiceClient client, DriveRootRequestBuilder root, string path) { this.client = client; this.root = root; this.path = path; }
        public DriveItemContentRequest Request() => new DriveItemContentRequest(client, root, path);
    }

    public class DriveItemContentRequest
    {
        private readonly GraphServiceClient client;
        private readonly DriveRootRequestBuilder root;
        private readonly string path;
        internal DriveItemContentRequest(GraphServiceClient client, DriveRootRequestBuilder root, string path) { this.client = client; this.root = root; this.path = path; }

        public async Task<T> PutAsync<T>(Stream content) where T : DriveItem
        {
            await client.Authenticate();
            using (var buffer = new MemoryStream())
            {
                content.CopyTo(buffer);
                root.Files()[path] = buffer.ToArray();
            }
            return (T)root.Item(path);
        }
    }
}
