/*
 * An empty marker attribute that carries no data or behaviour.
 */
using System;

namespace ObviNo.Connectors45.OroCommerce.Entities
{
    public class IManIgnoreAttribute: Attribute
    {
    }
}
