// Stand-in for Firebase App (namespace Firebase): dependencies are always available; the default app's options
// come from the project's Firebase config file google-services.json next to the program.
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase
{
    /// <summary>
    /// Only two of the SDK's DependencyStatus values are declared; the SDK also has others, such as
    /// UnavailableMissing and UnavailableUpdating.
    /// </summary>
    public enum DependencyStatus { Available, UnavailableOther }

    public enum LogLevel { Info }

    public sealed class AppOptions
    {
        public string ProjectId { get; set; }
        public string StorageBucket { get; set; }
    }

    public sealed class FirebaseApp
    {
        static readonly Lazy<FirebaseApp> defaultInstance = new Lazy<FirebaseApp>(Create);

        public static FirebaseApp DefaultInstance { get { return defaultInstance.Value; } }

        public AppOptions Options { get; private set; }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }

        static FirebaseApp Create()
        {
            var options = new AppOptions();
            string file = Path.Combine(AppContext.BaseDirectory, "google-services.json");
            if (File.Exists(file))
            {
                using (JsonDocument config = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    JsonElement project = config.RootElement.GetProperty("project_info");
                    options.ProjectId = project.GetProperty("project_id").GetString();
                    options.StorageBucket = project.GetProperty("storage_bucket").GetString();
                }
            }
            return new FirebaseApp { Options = options };
        }
    }
}
