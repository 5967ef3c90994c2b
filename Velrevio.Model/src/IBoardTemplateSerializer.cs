using System.Xml.Linq;

namespace Velrevio.Model
{
    /// <summary>
    /// Converts boards to and from XML templates.
    /// </summary>
    public interface IBoardTemplateSerializer
    {
        /// <summary>
        /// Creates a new Board to the current workspace using the Xml template for reference
        /// </summary>
        /// <param name="template">The Xml template that  outlines the sections, workflow and data</param>
        /// <returns>A board built with the provided data</returns>
        Board BoardFromTemplate(User user, string template, bool keepSectionRowIds);

        /// <summary>
        /// Overload without the keepSectionRowIds flag.
        /// </summary>
        Board BoardFromTemplate(User user, string template);

        /// <summary>
        /// Serialize the <paramref name="board"/> into a template in the format of an <see cref="System.Xml.Linq.XElement"/>
        /// </summary>
        /// <param name="board">To be serialized</param>
        /// <returns>XML element with the serialized <paramref name="board"/> data, e.g. sections and rows</returns>
        XElement SerializeBoard(Board board);

        /// <summary>
        /// Serialize the <paramref name="board"/> into a template in the format of an <see cref="System.Xml.Linq.XElement"/>
        /// </summary>
        /// <param name="board">To be serialized</param>
        /// <param name="writeIds">Whether to create E:id -attribute, used for templates</param>
        /// <param name="serializeRows">Whether to serialize existing rows or void the rows, used for templates</param>
        /// <returns>XML element with the serialized <paramref name="board"/> data, e.g. sections and rows</returns>
        XElement SerializeBoard(Board board, bool writeIds, bool serializeRows);
        
        /// <summary>
        /// Reports whether the template describes an integration.
        /// </summary>
        bool IsIntegration(string template);

        /// <summary>
        /// Returns the integration type named in the template.
        /// </summary>
        string IntegrationType(string template);

    }
}
