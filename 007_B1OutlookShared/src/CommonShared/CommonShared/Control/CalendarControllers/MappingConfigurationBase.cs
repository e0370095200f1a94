/*
 * Abstract mapping configuration dispatched through a visitor; XmlInclude lets XmlSerializer
 * handle EventMappingConfiguration wherever this base is declared.
 */
using System.Xml.Serialization;
using Common.Interfaces.Control.CalendarControllers;

namespace Common.Control.CalendarControllers
{
    [XmlInclude(typeof(EventMappingConfiguration))]
    public abstract class MappingConfigurationBase
    {

        public abstract TResult Accept<TResult>(IMappingConfigurationBaseVisitor<TResult> visitor);

    }
}
