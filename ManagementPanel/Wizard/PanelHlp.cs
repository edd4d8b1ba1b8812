using System.Collections.Generic;
using System.Linq;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Wizard
{
    public static class PanelHlp
    {
        /// <summary>
        /// Сопоставляет теги установки тегам источника по имени: совпадает имя целиком
        /// или имя тега установки оканчивается на ".имя тега источника" (Request2.SCo_... и SCo_...)
        /// </summary>
        /// <param name="other">Теги установки без пары в источнике</param>
        public static IEnumerable<BindedTag> CreateBindedTags(SvTagDescription[] outputTags, ITagDescription[] inputTags, out List<BindedTag> other)
        {
            var bindedTags = new List<BindedTag>();
            other = new List<BindedTag>();
            foreach (var outputTag in outputTags)
            {
                // The first matching source tag wins. The leading dot keeps "XSCo_1" from matching
                // "SCo_1", while "Request2.SCo_1" does match.
                var inputTag = inputTags.FirstOrDefault(tag => outputTag.Name == tag.Name || outputTag.Name.EndsWith("." + tag.Name));
                (inputTag == null ? other : bindedTags).Add(new BindedTag { SvTagDescription = outputTag, SourceTagDescription = inputTag });
            }
            // Unmatched plant tags go to other with a null source. Only matched pairs are
            // returned.
            return bindedTags;
        }

        public static ParameterBinding[] GetParameterBindings(IEnumerable<BindedTag> bindedTags)
        {
            // Every pair needs a SourceTagDescription. Pairs with a null source would throw here.
            return bindedTags.Select(bindedTag => new ParameterBinding
            {
                OutTagId = bindedTag.SvTagDescription.Id,
                InTagId = bindedTag.SourceTagDescription.Id
            }).ToArray();
        }
    }
}
