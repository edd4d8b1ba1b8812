/*
 * Builds fixed lists of Modbus tag descriptions (name, value type name, register address, region,
 * access rights and a fresh Id) for three controller presets. Each public preset method adds
 * groups of tags through the GetTagsGroup overloads, which turn names plus a start address and
 * step, or an explicit address list, into descriptions. The two-circuit and four-circuit presets
 * share a base list from the private list builder and each then adds its own extra tags. Every
 * description takes one Id from the injected provider, in the order the tags are created.
 */
using FieldDataServer.ManagementContract;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace ModbusWorking
{
    public class ModbusTagsMaster
    {
        /// <summary>
        /// Source of the Id for every tag this class creates; each tag calls Next once.
        /// </summary>
        private readonly IGuidProvider _guidProvider;

        public ModbusTagsMaster(IGuidProvider guidProvider)
        {
            _guidProvider = guidProvider;
        }

        /// <summary>
        /// Модбас-теги для контроллера (УО) типа Segnetics
        /// </summary>
        public ModbusTagDescription[] DefaultSegneticsTags()
        {
            // The capacity is only a sizing hint; the list grows if more tags are added.
            var segneticsTagDescrs = new List<ModbusTagDescription>(100);

            //дискретные выходы discrete inputs
            string[] discreteInputTags =
            {
                "SCo_Зима/~Лето", "SCo_Дист/~Мест", "SCo_Таймер", "SCo_Блокировка", "SCo_Пуск/~Стоп",
                "SCo_Локальный_~Пуск/Стоп"
            };
            // Step 1 gives one address per flag: the six names land at 14336 through 14341,
            // read-only because the region is DiscreteInputs.
            var discreteInputTagsDescr = GetTagsGroup(discreteInputTags, typeof (Boolean).Name, 14336, 1, ModbusRegionEnum.DiscreteInputs);
            segneticsTagDescrs.AddRange(discreteInputTagsDescr);

            //дискретные входы coils
            string[] coilTags =
            {
                "SCi_Дист/Мест", "SCi_Таймер", "SCi_Пуск", "SCi_Стоп", "SCi_Сброс_аварии", "SCi_Блокировка"
            };
            // Coils keep read-write access, so the six names map to 15360 through 15365 and can be
            // written.
            var coilTagsDescr = GetTagsGroup(coilTags, typeof (Boolean).Name, 15360, 1, ModbusRegionEnum.Coils);
            segneticsTagDescrs.AddRange(coilTagsDescr);

            //входные регистры input registers
            string[] codeTags =
            {
                "SCADA", "Version", "SCo_Код (SCADA)", "SCo_Код (CPU)", "SCo_Код (Аварии)", "SCo_Код (SENS)"
            };
            // Step 2 gives each Int32 two registers: six names at 40960, 40962, … 40970, so the
            // next free register is 40972, used by the following single Int16 tag.
            var codeTagsDescr = GetTagsGroup(codeTags, typeof(Int32).Name, 40960, 2, ModbusRegionEnum.InputRegisters);
            segneticsTagDescrs.AddRange(codeTagsDescr);
            
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCo_Код (Состояние)" }, typeof(Int16).Name, 40972, 1, ModbusRegionEnum.InputRegisters));
            // Resumes right after the Int16 at 40972: four Int32 tags at 40973, 40975, 40977 and
            // 40979.
            segneticsTagDescrs.AddRange(GetTagsGroup(
                    new[] { "SCo_Код (Отключение)", "SCo_Код (Расположение)", "SCo_Код (Программа)", "SCo_Код (MV)" }, 
                    typeof(Int32).Name, 40973, 2, ModbusRegionEnum.InputRegisters));
            string[] sensorTags =
            {
                "SCo_t_(наружная)", "SCo_t_(канала)", "SCo_t_(обр_воды)", "SCo_t_(помещения)", "SCo_t_(вытяжки)",
                "SCo_Влажность", "SCo_Расход_Приток", "SCo_Расход_Вытяжка", "SCo_CO2", "SCo_PDS_Рекуперат", "SCo_t_(обр_воды2)"
            };
            // Eleven floats, two registers each, occupy 40993 through 41013 (last tag at 40993 +
            // 10*2).
            var sensorTagsDescr = GetTagsGroup(sensorTags, typeof(float).Name, 40993, 2, ModbusRegionEnum.InputRegisters);
            segneticsTagDescrs.AddRange(sensorTagsDescr);
            
            // Three floats at 41023, 41025 and 41027, followed directly by the Int16 pair at 41029
            // and 41030.
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCo_Уставка_t", "SCo_Уставка_h", "SCo_Уставка_CO2" }, typeof (float).Name, 41023, 2, ModbusRegionEnum.InputRegisters));
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCo_Уставка_tзл", "SCo_Уставка_ВГ" }, typeof(Int16).Name, 41029, 1, ModbusRegionEnum.InputRegisters));
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCo_Уставка_РЗВ", "SCo_Уставка_ВКЛ" }, typeof(Int16).Name, 41035, 1, ModbusRegionEnum.InputRegisters));
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCo_Уставка_Задатчик" }, typeof(float).Name, 41037, 2, ModbusRegionEnum.InputRegisters));
            // Six floats at 41047 through 41057; the Int16 pair then starts at 41059, and the
            // float pair after it at 41061 and 41063.
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCo_max_(Уст_t)", "SCo_min_(Уст_t)", "SCo_max_(Уст_h)", "SCo_min_(Уст_h)", "SCo_max_(Уст_CO2)", "SCo_min_(Уст_CO2)" }, typeof(float).Name, 41047, 2, ModbusRegionEnum.InputRegisters));
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCo_max_(Уст_tзл)", "SCo_min_(Уст_tзл)" }, typeof(Int16).Name, 41059, 1, ModbusRegionEnum.InputRegisters));
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCo_max_(Задатчик)", "SCo_min_(Задатчик)" }, typeof(float).Name, 41061, 2, ModbusRegionEnum.InputRegisters));
            
            string[] statusTags =
            {
                "SCo_Status_ЖП", "SCo_Status_ЖВ", "SCo_Status_ВП", "SCo_Status_ВВ", "SCo_Status_ВоКал", "SCo_Status_Насос",
                "SCo_Status_ЭКал", "SCo_Status_Рекуп", "SCo_Status_СмЗасл", "SCo_Status_Увлаж", "SCo_Status_Охлад"
            };
            // Eleven one-register values at 41081 through 41091.
            var statusTagsDescr = GetTagsGroup(statusTags, typeof (Int16).Name, 41081, 1, ModbusRegionEnum.InputRegisters);
            segneticsTagDescrs.AddRange(statusTagsDescr);

            string[] electrodrivesPosition =
            {
                "SCo_%ВоКал", "SCo_%ЭКал", "SCo_СтЭКал", "SCo_%Рекуп", "SCo_%СмЗасл", "SCo_%Охл", "SCo_%Увл", "SCo_%ВП", "SCo_%ВВ"
            };
            // Nine one-register values at 41099 through 41107.
            var electrodrivesPositionRegisters = GetTagsGroup(electrodrivesPosition, typeof(Int16).Name, 41099, 1, ModbusRegionEnum.InputRegisters);
            segneticsTagDescrs.AddRange(electrodrivesPositionRegisters);

            // These groups use HoldingRegisters, so unlike the read-only input registers above
            // they get read-write access from the helper: floats at 41984, 41986 and 41988, then
            // Int16 values at 41990 through 41993.
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCi_Уставка_t", "SCi_Уставка_h", "SCi_Уставка_CO2" }, typeof(float).Name, 41984, 2, ModbusRegionEnum.HoldingRegisters));
            segneticsTagDescrs.AddRange(GetTagsGroup(new[] { "SCi_Уставка_tзл", "SCi_Уставка_ВГ", "SCi_Уставка_ВКЛ", "SCi_Уставка_РЗВ" }, typeof(Int16).Name, 41990, 1, ModbusRegionEnum.HoldingRegisters));
            // Built directly rather than through a helper, so the access rights are set by hand
            // here to match the helper's rule for holding registers.
            segneticsTagDescrs.Add(new ModbusTagDescription
            {
                Id = _guidProvider.Next(),
                ModbusRegion = ModbusRegionEnum.HoldingRegisters,
                Name = "SCi_Сброс аварии (XX)",
                StartAddress = 42002,
                ValueType = typeof(Int32).Name,
                AccessRights = AccessRights.ReadNWrite
            });

            return segneticsTagDescrs.ToArray();
        }


        /// <summary>
        /// Модбас-теги для УО типа ОВЕН ТРМ133М 2 контура
        /// </summary>
        public ModbusTagDescription[] DefaultOwenTrm133M2Tags()
        {
            // The base builder returns a new list on each call, so adding to it here does not
            // change the result of other preset calls.
            var tagDescriptions = DefaultOwenTrm133MTags();

            // The explicit-address overload places each name at the matching array entry, so the
            // addresses need not be evenly spaced.
            tagDescriptions.AddRange(GetTagsGroup(new[]{"Уставка Тобр", "Уставка Тпр", "Выход хол", "Выход нагр"},
                typeof (float).Name, new ushort[]{98, 110, 172, 180}, ModbusRegionEnum.InputRegisters));

            // typeof(ushort).Name yields "UInt16", which is the string stored as the value type.
            tagDescriptions.AddRange(GetTagsGroup(new[] { "Тек Сост", "Лето/Зима", "Тип охладителя" },
                typeof(ushort).Name, new ushort[] { 336, 339, 342 }, ModbusRegionEnum.HoldingRegisters));

            // AccessRights is not set in this initializer, so this tag keeps whatever default
            // ModbusTagDescription gives it instead of the helper's region-based rule.
            tagDescriptions.Add(new ModbusTagDescription
            {
                Id = _guidProvider.Next(),
                ModbusRegion = ModbusRegionEnum.HoldingRegisters,
                Name = "Разреш Дост",
                StartAddress = 511,
                ValueType = typeof(ushort).Name
            });

            return tagDescriptions.ToArray();
        }

        public ModbusTagDescription[] DefaultOwenTrm133M4Tags()
        {
            var tagDescriptions = DefaultOwenTrm133MTags();

            // Same layout as the two-circuit preset but with different addresses and names.
            tagDescriptions.AddRange(GetTagsGroup(new[] { "Уставка Тпр", "Выход хол", "Выход нагр" },
                typeof(float).Name, new ushort[] { 94, 150, 152 }, ModbusRegionEnum.InputRegisters));

            tagDescriptions.AddRange(GetTagsGroup(new[] { "Тек Сост", "Тип охладителя" },
                typeof(ushort).Name, new ushort[] { 335, 342 }, ModbusRegionEnum.HoldingRegisters));

            // Takes address 511 like the two-circuit preset's last tag, under a different name and
            // again without setting AccessRights.
            tagDescriptions.Add(new ModbusTagDescription
            {
                Id = _guidProvider.Next(),
                ModbusRegion = ModbusRegionEnum.HoldingRegisters,
                Name = "Пароль",
                StartAddress = 511,
                ValueType = typeof(ushort).Name
            });

            return tagDescriptions.ToArray();
        }


        /// <summary>
        /// Returns a List rather than an array so the public presets can append their own tags
        /// before converting.
        /// </summary>
        private List<ModbusTagDescription> DefaultOwenTrm133MTags()
        {
            // Output tags are numbered 1 to 6 and input tags 1 to 8; these numbers fill the {0} in
            // the name formats.
            var outputIndexes = Enumerable.Range(1, 6).ToArray();
            var inputIndexes = Enumerable.Range(1, 8).ToArray();


            var tagDescriptions = new List<ModbusTagDescription>(60);

            // Six floats at 0, 2, … 10; the next group starts at 12, right after them.
            tagDescriptions.AddRange(GetTagsGroup("Сост ВУ{0}", outputIndexes, typeof(float), 0, 2, ModbusRegionEnum.HoldingRegisters));
            tagDescriptions.AddRange(GetTagsGroup("Безоп сост ВУ{0}", outputIndexes, typeof (float), 12, 2, ModbusRegionEnum.HoldingRegisters));
            // Eight input floats at 24, 26, … 38, named "Вход 1" to "Вход 8"; the following group
            // of eight starts at 40 and ends at 54.
            tagDescriptions.AddRange(GetTagsGroup("Вход {0}", inputIndexes, typeof(float), 24, 2, ModbusRegionEnum.InputRegisters));
            tagDescriptions.AddRange(GetTagsGroup("Полоса Фильтра{0}", inputIndexes, typeof (float), 40, 2, ModbusRegionEnum.HoldingRegisters));
            // Each string value is given eight registers, so the three names land at 58, 66 and
            // 74; the value type is stored as "String[8]".
            tagDescriptions.AddRange(GetTagsGroup(new[]{ "Имя устройства", "Версия прошивки", "Версия Программы" },
                typeof(String).Name + "[8]", 58, 8, ModbusRegionEnum.InputRegisters));
            // Six floats at 82 through 92.
            tagDescriptions.AddRange(GetTagsGroup(new []{"Уставк Тпр ЗД", "Уставк Тпр ЗН", "Уставк Тпр Л", "Тзима/лето", "Тнач охл", "Тпрогр ВК" }, // 6 tags
                typeof(float).Name, 82, 2, ModbusRegionEnum.HoldingRegisters));
            tagDescriptions.Add(new ModbusTagDescription
            {
                Id = _guidProvider.Next(),
                ModbusRegion = ModbusRegionEnum.InputRegisters,
                AccessRights = AccessRights.Read,
                Name = "Сост Дискр Вх",
                StartAddress = 288,
                ValueType = typeof(ushort).Name
            });
            // One-register values at 289 and 290, directly after the single input register at 288.
            tagDescriptions.AddRange(GetTagsGroup(new[]{"Логика Дискр Вх", "Пост Ф ДребКонт" }, // 2 tags
                typeof(ushort).Name, 289, 1, ModbusRegionEnum.HoldingRegisters));
            // Six values at 291 through 296, then the next six at 297 through 302, leaving 303 for
            // the single tag below.
            tagDescriptions.AddRange(GetTagsGroup("Период ШИМ ВУ{0}", outputIndexes, typeof(ushort), 291, 1, ModbusRegionEnum.HoldingRegisters));
            tagDescriptions.AddRange(GetTagsGroup("Мин имп ШИМ ВУ{0}", outputIndexes, typeof(ushort), 297, 1, ModbusRegionEnum.HoldingRegisters));
             tagDescriptions.Add(new ModbusTagDescription
            {
                Id = _guidProvider.Next(),
                ModbusRegion = ModbusRegionEnum.HoldingRegisters,
                AccessRights = AccessRights.ReadNWrite,
                Name = "Коррекция ХС",
                StartAddress = 303,
                ValueType = typeof(ushort).Name
            });
            // Eight values at 304 through 311, then the next group of eight at 312 through 319, so
            // 320 follows it.
            tagDescriptions.AddRange(GetTagsGroup("Тип датчика {0}", inputIndexes, typeof(ushort), 304, 1, ModbusRegionEnum.HoldingRegisters));
            tagDescriptions.AddRange(GetTagsGroup("Пост Фильтра {0}", inputIndexes, typeof(Int16), 312, 1, ModbusRegionEnum.HoldingRegisters));

            tagDescriptions.Add(new ModbusTagDescription
            {
                Id = _guidProvider.Next(),
                ModbusRegion = ModbusRegionEnum.HoldingRegisters,
                AccessRights = AccessRights.Read,
                Name = "Сост ВУ МР1",
                StartAddress = 320,
                ValueType = typeof(byte).Name
            });
            // This tag sits well outside the contiguous block that ends at 320.
            tagDescriptions.Add(new ModbusTagDescription
            {
                Id = _guidProvider.Next(),
                ModbusRegion = ModbusRegionEnum.HoldingRegisters,
                AccessRights = AccessRights.Read,
                Name = "Код Посл Ош",
                StartAddress = 10303,
                ValueType = typeof(ushort).Name
            });

            return tagDescriptions;
        }

        /// <summary>
        /// Core overload that the other two overloads call; builds one description per name and
        /// address pair.
        /// </summary>
        public ModbusTagDescription[] GetTagsGroup(string[] tagNames,
            string valueType,
            ushort[] addresses,
            ModbusRegionEnum region)
        {
            // Extra names or extra addresses are silently dropped: three names with two addresses
            // give two tags, and an empty array on either side gives an empty result.
            var count = Math.Min(tagNames.Length, addresses.Length);
            var tagDescriptions = new ModbusTagDescription[count];
            for (var i = 0; i < count; i++)
                tagDescriptions[i] = GetModbusTagDescription(tagNames[i],
                                                             valueType,
                                                             addresses[i],
                                                             region);
            return tagDescriptions;
        }

        private ModbusTagDescription GetModbusTagDescription(string tagName,
            string valueType,
            ushort address,
            ModbusRegionEnum region)
        {
            // Read-write is the starting value; only the two read-only regions below replace it.
            var tag = new ModbusTagDescription
                {
                    Name = tagName,
                    ValueType = valueType,
                    StartAddress = address,
                    Id = _guidProvider.Next(),
                    ModbusRegion = region,
                    AccessRights = AccessRights.ReadNWrite
                };
            // Input registers and discrete inputs get read-only access, while holding registers
            // and coils keep read-write.
            if (region == ModbusRegionEnum.InputRegisters ||
                region == ModbusRegionEnum.DiscreteInputs)
            {
                tag.AccessRights = AccessRights.Read;
            }
            return tag;
        }

        public ModbusTagDescription[] GetTagsGroup(string[] tagNames,
            string valueType,
            ushort startAddress,
            ushort step,
            ModbusRegionEnum region)
        {
            // Address of entry i is startAddress + i*step, e.g. start 40973 and step 2 give 40973,
            // 40975, 40977 for three names; a sum above 65535 does not fit in ushort and is not
            // checked here.
            var addresses =
                Enumerable.Range(0, tagNames.Length)
                          .Select(idx => (ushort) (startAddress + idx*step))
                          .ToArray();
            return GetTagsGroup(tagNames, valueType, addresses, region);
        }

        public ModbusTagDescription[] GetTagsGroup(string nameFormat,
            IEnumerable<int> indexes,
                Type valueType,
            ushort startAddress, 
            ushort step,
            ModbusRegionEnum region)
        {
            // The indexes sequence is enumerated once; with format "Вход {0}" and indexes 1 to 3
            // the names are "Вход 1", "Вход 2" and "Вход 3".
            var tagNames = indexes.Select(idx => string.Format(nameFormat, idx)).ToArray();
            var addresses =
                Enumerable.Range(0, tagNames.Length)
                          .Select(idx => (ushort)(startAddress + idx*step))
                          .ToArray();
            // Only the type's short name is stored, so typeof(float) is recorded as "Single" and
            // typeof(Int16) as "Int16".
            return GetTagsGroup(tagNames, valueType.Name, addresses, region);
        }
    }
}
