/*
 * Builds fixed in-memory sample data: a two-root tag selection tree, six OPC tag values, six
 * server tag values and two data descriptors. Each is created fresh on every call, so callers may
 * change what they get. The OPC and server value lists match entry for entry in order, name and
 * value type. Format turns an OpcTagId tree into indented text, using Multiply for each indent and
 * recursing into SubTags with two more spaces per level. The class keeps no state, so its methods
 * can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using ManagementPanel.Dialogs;

namespace ManagementPanel.Controls
{
    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly even though some members
    /// are public.
    /// </summary>
    class TestHelper
    {
        /// <summary>
        /// Returns three levels: Root1 and Root2, two children under each root, and two leaves
        /// under every child, eight leaves in all. Leaves set only ItemName, so their SubTags keep
        /// whatever default TagSelectionVisual gives.
        /// </summary>
        internal static TagSelectionVisual[] GetTestTagSelectionVisuals()
        {
            return new TagSelectionVisual[]
                {
                    new TagSelectionVisual()
                        {
                            ItemName = "Root1",
                            SubTags = new TagSelectionVisual[]
                                {
                                    new TagSelectionVisual()
                                        {
                                            // This child and its first leaf are both named
                                            // SubItem1, so names are not unique within the tree
                                            // and cannot serve as keys.
                                            ItemName = "SubItem1", 
                                            SubTags = new TagSelectionVisual[]
                                                {
                                                    new TagSelectionVisual()
                                                        {
                                                            ItemName = "SubItem1", 
                                                        },
                                                    new TagSelectionVisual()
                                                        {
                                                            ItemName = "SubItem2", 
                                                        }
                                                }
                                        },
                                    new TagSelectionVisual()
                                        {
                                            ItemName = "SubItem2",
                                            SubTags = new TagSelectionVisual[]
                                                {
                                                    new TagSelectionVisual()
                                                        {
                                                            // SubItem3 and SubItem4 appear here as leaves and
                                                            // again as children of Root2, at a different depth.
                                                            ItemName = "SubItem3", 
                                                        },
                                                    new TagSelectionVisual()
                                                        {
                                                            ItemName = "SubItem4", 
                                                        }
                                                }
                                        }
                                }
                        },
                    new TagSelectionVisual()
                        {
                            ItemName = "Root2",
                            SubTags = new TagSelectionVisual[]
                                {
                                    new TagSelectionVisual()
                                        {
                                            ItemName = "SubItem3",
                                            SubTags = new TagSelectionVisual[]
                                                {
                                                    new TagSelectionVisual()
                                                        {
                                                            ItemName = "SubItem5", 
                                                        },
                                                    new TagSelectionVisual()
                                                        {
                                                            ItemName = "SubItem6", 
                                                        }
                                                }
                                        },
                                    new TagSelectionVisual()
                                        {
                                            ItemName = "SubItem4",
                                            SubTags = new TagSelectionVisual[]
                                                {
                                                    new TagSelectionVisual()
                                                        {
                                                            ItemName = "SubItem7", 
                                                        },
                                                    new TagSelectionVisual()
                                                        {
                                                            ItemName = "SubItem8", 
                                                        }
                                                }
                                        }
                                }
                        }
                };
        }

        /// <summary>
        /// Repeats source multiplier times, e.g. ("ab", 3) gives "ababab", and a multiplier of 0
        /// gives an empty string. A null source throws on source.Length. A negative multiplier with
        /// a non-empty source gives a negative capacity, which StringBuilder rejects.
        /// </summary>
        internal static string Multiply(string source, int multiplier)
        {
            // Capacity is preset to the exact result length, so the builder never has to grow.
            var sb = new StringBuilder(multiplier * source.Length);
            for (int i = 0; i < multiplier; i++)
            {
                sb.Append(source);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes one line per node, then each child's block indented by two more spaces. With
        /// prefixLength 0 the root starts at column 0, its children at 2 and its grandchildren at
        /// 4. SubTags must be non-null on every node because foreach reads it directly; an empty
        /// array ends the recursion.
        /// </summary>
        internal static string Format(OpcTagId opcTagId, int prefixLength)
        {
            var prefix = Multiply(" ", prefixLength);
            var sb = new StringBuilder();
            // The header always ends with "SubTags: " and nothing after it, even for a node
            // without children.
            sb.AppendLine(string.Format("{0}Path: {1}, Item: {2}, SubTags: ", prefix, opcTagId.Path, opcTagId.Name));
            var newPrefixLength = prefixLength + 2;

            // Each nested result already ends with a newline, so AppendLine adds an empty line
            // after every child block.
            foreach (var item in opcTagId.SubTags)
                sb.AppendLine(Format(item, newPrefixLength));

            return sb.ToString();
        }

        /// <summary>
        /// Holds six entries whose generic type sets the value type: two bool, one Int32, one Int16
        /// and two float. Four share the path Request2. The last two also share a name and differ
        /// only in float precision, so neither Name nor Path is unique here.
        /// </summary>
        public static List<OpcTagValueBase> GetTestOpcTagsValues()
        {
            return new List<OpcTagValueBase>
                                    {
                                        new OpcTag<bool> { AccessRights = "Чтение", Name = "SCo_Зима/~Лето", Path = "Request0", Value = true},
                                        new OpcTag<bool> { AccessRights= "Чтение/запись", Name= "SCi_Дист/~Мест", Path= "Request1", Value= false },
                                        new OpcTag<Int32> { AccessRights = "Чтение", Name = "SCADA", Path = "Request2", Value = 5},
                                        new OpcTag<Int16> { AccessRights = "Чтение", Name = "SCo_Код(Состояние)", Path = "Request2", Value = 58},
                                        new OpcTag<float> { AccessRights = "Чтение", Name = "SCo_t_(наружная)", Path = "Request2", Value = (float) 7.2},
                                        new OpcTag<float> { AccessRights = "Чтение", Name = "SCo_t_(наружная)", Path = "Request2", Value = (float) 7.123457}
                                    };
        }

        /// <summary>
        /// Holds two descriptors with only Name set; every other DataDescriptor member keeps its
        /// default.
        /// </summary>
        public static DataDescriptor[] GetPropertiesDescripions()
        {
            return new []
                       {
                           new DataDescriptor
                               {
                                   Name = "Имя подписки",
                               },
                           new DataDescriptor
                               {
                                   Name = "Id",
                               }
                       };
        }

        /// <summary>
        /// Holds the same six tags as GetTestOpcTagsValues, with Ids 0 to 5 in list order and
        /// FullName equal to Name. Only Id tells the last two apart.
        /// </summary>
        public static List<SvTagValueBase> GetTestTagsValues()
        {
            return new List<SvTagValueBase>
                       {
                           new SvTagValueBase
                               {
                                   // The casts pick each value's type: 5 stays int, (short)58
                                   // becomes Int16 and the floats become Single, matching the OPC
                                   // list.
                                   Id = 0,
                                   Name= "SCo_Зима/~Лето",
                                   FullName = "SCo_Зима/~Лето",
                                   ValueBase = true
                               },
                           new SvTagValueBase
                               {
                                   Id = 1,
                                   Name= "SCi_Дист/~Мест",
                                   FullName = "SCi_Дист/~Мест",
                                   ValueBase = false
                               },
                           new SvTagValueBase
                               {
                                   Id = 2,
                                   Name= "SCADA",
                                   FullName = "SCADA",
                                   ValueBase = 5
                               },
                           new SvTagValueBase
                               {
                                   Id = 3,
                                   Name= "SCo_Код(Состояние)",
                                   FullName = "SCo_Код(Состояние)",
                                   ValueBase = (short)58
                               },
                           new SvTagValueBase
                               {
                                   Id = 4,
                                   Name= "SCo_t_(наружная)",
                                   FullName = "SCo_t_(наружная)",
                                   ValueBase = (float) 7.2
                               },
                            new SvTagValueBase
                               {
                                   Id = 5,
                                   Name= "SCo_t_(наружная)",
                                   FullName = "SCo_t_(наружная)",
                                   ValueBase = (float) 7.123457
                               }
                       };
        }
    }
}
