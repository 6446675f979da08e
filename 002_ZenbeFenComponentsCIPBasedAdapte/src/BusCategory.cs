/*
 * Plain data holder pairing a name with a category Guid and a base-category Guid.
 */
using System;

namespace ZenbeFen.Components.CIPBasedAdapter
{
    public class BusCategory
    {
        public string Name { get; set; }
        public System.Guid Category { get; set; }
        public System.Guid BaseCategory { get; set; }
    }
}
