/*
 * Response body carrying an overall status and an array of InstalledDocker entries.
 */
namespace SV2.WebServiceModel
{
    public class DockerStatusResponse
    {
        public DockerStatus Status { get; set; }

        public InstalledDocker[] InstalledDockerList { get; set; }
    }
}
