/*
 * Maps the values read from a tag source onto a plant's own tag descriptions through its parameter
 * bindings. BindValues walks the descriptions in order and finds each one's binding and source
 * value. The non-generic GetTagValue picks a CLR type from the description's DataType string. The
 * generic GetTagValue then builds the typed value, copying the source value as is or converting
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;

namespace PlantWorking
{
  public static class PlantValueBinder
    {
      /// <summary>
      /// The result keeps the order of svTags but can be shorter. With tags A (bound, value read),
      /// B (bound, but its in-tag is absent from inTagValues) and C (unbound), the array holds A
      /// with the read value and C with default(T), and B is left out.
      /// </summary>
      public static SvTagValueBase[] BindValues(Dictionary<Guid, ParameterBinding> bindings,
        Dictionary<Guid, TagValueBase> inTagValues, SvTagDescription[] svTags)
      {
        var svTagValues = new List<SvTagValueBase>();
        foreach (var tagDescription in svTags)
        {
          ITagValue sourceTagValue = null;
          if (bindings.ContainsKey(tagDescription.Id))
          {
            var binding = bindings[tagDescription.Id];
            if (!inTagValues.ContainsKey(binding.InTagId)) continue;
            sourceTagValue = inTagValues[binding.InTagId];
          }

          var svTagValue = GetTagValue(tagDescription, sourceTagValue);
          svTagValues.Add(svTagValue);
        }

        return svTagValues.ToArray();
      }

      private static SvTagValue<T> GetTagValue<T>(SvTagDescription description, ITagValue sourceTag)
      {
        var tag = new SvTagValue<T>
        {
          Name = description.Name,
          DescriptionId = description.Id,
          ValueBase = default(T)
        };

        // A null source, the unbound case, keeps default(T): 0, false or a null string.
        if (sourceTag != null)
        {
          if (tag.ValueType == sourceTag.ValueType)
          {
            tag.ValueBase = sourceTag.ValueBase;
          }
          else
          {
            // The types differ, so Convert.ChangeType converts, e.g. an Int32 source of 5 into
            // Double 5.0; a value out of T's range throws OverflowException.
            tag.ValueBase = Convert.ChangeType(sourceTag.ValueBase, typeof(T));
          }
        }

        return tag;
      }

      private static SvTagValueBase GetTagValue(SvTagDescription description, ITagValue sourceTag)
      {
        switch (description.DataType)
        {
          case "UInt16":
            {
              return GetTagValue<UInt16>(description, sourceTag);
            }
          case "UInt32":
            {
              return GetTagValue<UInt32>(description, sourceTag);
            }
          case "Int16":
            {
              return GetTagValue<Int16>(description, sourceTag);
            }
          case "Int32":
            {
              return GetTagValue<Int32>(description, sourceTag);
            }
          case "Boolean":
            {
              return GetTagValue<bool>(description, sourceTag);
            }
          case "Single":
            {
              return GetTagValue<Single>(description, sourceTag);
            }
          case "Double":
            {
              return GetTagValue<Double>(description, sourceTag);
            }
          case "String":
            {
              return GetTagValue<string>(description, sourceTag);
            }
          default:
            // Any DataType outside these eight names aborts the whole BindValues call.
            throw new ArgumentException("Неизвестный тип данных", "description.DataType");
        }
      }
    }
}
