/*
 * Opens the named file read-only, passes the stream to the subclass's stream overload and closes
 * it even when parsing throws.
 */
namespace ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Parsers
{
    using System.IO;

    public abstract class OntologyParserBase
    {
        public virtual IOntology Load(string filename)
        {
            using (var stream = File.OpenRead(filename))
            {
                return Load(stream);
            }
        }

        public abstract IOntology Load(Stream instream);
    }
}
