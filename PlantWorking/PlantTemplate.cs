/*
 * Builds the default list of tag descriptions for a plant from its template type. A static
 * dictionary maps each known PlantTemplateType to a getter that takes no arguments.
 * CreatePlantTemplate looks the type up, runs that getter and wraps the resulting array in a new
 * PlantTemplate; a type with no entry gets an empty array. The overload that takes a form reads
 * the type from the form's selected description and returns an empty template if anything throws.
 * The Owen02 and Owen04 getters reuse the shared Owen list and append their own extra entries,
 * while SimplePump and Saumds share the Segnetics list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FieldDataServer.ManagementContract;

namespace PlantWorking
{
	/// <summary>
	/// The factory methods below always set SvTagDescriptions to a non-null array, which may be
	/// empty. An instance created with new and no initializer leaves the property null, as for any
	/// unset reference-type auto-property.
	/// </summary>
	public class PlantTemplate
	{
		/// <summary>
		/// The public setter lets callers replace the whole array. Each factory call hands its
		/// template a freshly allocated array, so reassigning a slot in one template's array does
		/// not touch the array held by another template.
		/// </summary>
		public SvTagDescription[] SvTagDescriptions
		{
			get; set;
		}

		/// <summary>
		/// Entry point used with the add-plant form. It reads the template type through
		/// SelectedPlantTemplateDescription and passes it to the type-based overload, which does
		/// all the work of choosing the list.
		/// </summary>
		public static PlantTemplate CreatePlantTemplate(AddPlantDescriptionForm plantTemplateDescription)
		{
			// The try covers both the property reads and the whole inner call. A null form, a null
			// selected description, or an exception raised while a getter builds its list (for
			// example, new Guid throwing FormatException on a malformed string) all end in the
			// catch below instead of reaching the caller.
			try
			{
				return CreatePlantTemplate(plantTemplateDescription.SelectedPlantTemplateDescription.PlantTemplateType);
			}
			catch (Exception)
			{
				// The fallback uses GetEmptyTagDescriptions rather than null, so SvTagDescriptions
				// can still be enumerated. The caught exception is discarded and not rethrown, so
				// the caller receives an ordinary empty template.
				return new PlantTemplate { SvTagDescriptions = GetEmptyTagDescriptions() };
			}
		}

		/// <summary>
		/// Maps a template type to its default tags through _defaultGetterDictionary. The getter
		/// runs again on every call, so two calls with the same type return two separate arrays
		/// built from the same literals.
		/// </summary>
		public static PlantTemplate CreatePlantTemplate(PlantTemplateType plantTemplateType)
		{
			// The ContainsKey check comes before the indexer so that a value with no entry falls
			// through to an empty array rather than raising KeyNotFoundException. This covers an
			// enum member missing from the table or an integer cast to PlantTemplateType. Example:
			// PlantTemplateType.User has an entry and also yields an empty array, so the caller
			// cannot tell the two cases apart.
			return new PlantTemplate
			       	{
			       		SvTagDescriptions = 
				_defaultGetterDictionary.ContainsKey(plantTemplateType) ?
					_defaultGetterDictionary[plantTemplateType]() : GetEmptyTagDescriptions()
			       	};
		}

		/// <summary>
		/// Lookup table from template type to getter. The entries are method groups converted to
		/// Func delegates, so each list is built on every lookup, not once when the table is
		/// filled. As a static field initializer, the table is filled during type initialization,
		/// before any static method here can read it. SimplePump and Saumds point at the Segnetics
		/// getter, so they get the same tags. A template type with no row here silently gets the
		/// empty list.
		/// </summary>
		static Dictionary<PlantTemplateType, Func<SvTagDescription[]>> _defaultGetterDictionary = new Dictionary
			<PlantTemplateType, Func<SvTagDescription[]>>()
				{
					{PlantTemplateType.Segnetics, GetDefaultSegneticsTagDescriptions},
					{PlantTemplateType.Owen02, GetDefaultOwen02TagDescriptions},
					{PlantTemplateType.Owen04, GetDefaultOwen04TagDescriptions},
					{PlantTemplateType.User, GetEmptyTagDescriptions},
					{PlantTemplateType.SimplePump, GetDefaultSegneticsTagDescriptions},
					{PlantTemplateType.Saumds, GetDefaultSegneticsTagDescriptions},
				};

		/// <summary>
		/// Returns the tag set for the Segnetics, SimplePump and Saumds types. Each entry pairs a
		/// fixed Guid with a value type (bool, int, short or float) and a name of the form
		/// RequestN.Suffix. Entries built with GetR and GetRW appear in the blocks marked by the
		/// inline comments.
		/// </summary>
		public static SvTagDescription[] GetDefaultSegneticsTagDescriptions()
		{
			// A new array is allocated on every call, so templates built from this getter do not
			// share one array. The Guid literals are constants, so a given name gets the same id
			// in every call and every run. Some blocks write their Guids in lower case and others
			// in upper case; both parse, because Guid string parsing ignores case. The part before
			// the dot is Request0, Request1, Request2 or Request3, followed by an SCo_ or SCi_
			// prefix in most names.
			var list = new[]
			           	{
			           		/// Main
			           		SvTagDescription.GetR(new Guid("7f272dad-49b8-46ce-abae-b7e44dd4aacc"), typeof (bool),
			           		                      "Request0.SCo_Зима/~Лето"),
			           		SvTagDescription.GetR(new Guid("deb14644-b759-419c-9ced-13a785465636"), typeof (bool),
			           		                      "Request0.SCo_Дист/~Мест"),
			           		SvTagDescription.GetR(new Guid("c414c8a4-bb20-475b-b6f8-835c070fe712"), typeof (bool),
			           		                      "Request0.SCo_Таймер"),
			           		SvTagDescription.GetR(new Guid("eae8776c-6422-4a5a-80e1-cfd243c392ea"), typeof (bool),
			           		                      "Request0.SCo_Блокировка"),
			           		SvTagDescription.GetR(new Guid("80b70be8-9f56-4634-82a2-ea5462a64d0b"), typeof (bool),
			           		                      "Request0.SCo_Пуск/~Стоп"),
			           		SvTagDescription.GetR(new Guid("f162b949-03d3-4307-b84b-c6a8d7cef17c"), typeof (bool),
			           		                      "Request0.SCo_Локальный_~Пуск/Стоп"),
			           		/// User request
			           		SvTagDescription.GetRW(new Guid("332368AC-9F3C-41E7-BBBB-52E78EFB5660"), typeof (bool),
			           		                       "Request1.SCi_Дист/Мест"),
			           		SvTagDescription.GetRW(new Guid("2E169DB8-B1B1-4D73-B689-0C2A820B6F29"), typeof (bool),
			           		                       "Request1.SCi_Таймер"),
			           		SvTagDescription.GetRW(new Guid("4E59BF22-A4B5-43B5-B1F2-574E4B0C6381"), typeof (bool),
			           		                       "Request1.SCi_Пуск"),
			           		SvTagDescription.GetRW(new Guid("CB6515E7-31D6-4016-B0B5-33568A12FBA1"), typeof (bool),
			           		                       "Request1.SCi_Стоп"),
			           		SvTagDescription.GetRW(new Guid("EF7CF8D8-65AB-43D3-9124-4BAD6FDABBCF"), typeof (bool),
			           		                       "Request1.SCi_Сброс_аварии"),
			           		SvTagDescription.GetRW(new Guid("825C57C4-F0E8-4964-BCC7-DCD194C83810"), typeof (bool),
			           		                       "Request1.SCi_Блокировка"),
			           		/// Main from SCADA
			           		SvTagDescription.GetR(new Guid("a6707cb1-742d-4265-8e20-eb89bd964390"), typeof (int),
			           		                      "Request2.SCADA"),
			           		SvTagDescription.GetR(new Guid("3110f8a2-f3ac-441c-bf83-92c332b03499"), typeof (int),
			           		                      "Request2.Version"),
			           		SvTagDescription.GetR(new Guid("bbb3093b-affb-4c0a-9a52-e6db2af9bfc0"), typeof (int),
			           		                      "Request2.SCo_Код (SCADA)"),
			           		SvTagDescription.GetR(new Guid("e62e4a4e-82c5-4f71-8f83-e5c93df731ac"), typeof (int),
			           		                      "Request2.SCo_Код (CPU)"),
			           		SvTagDescription.GetR(new Guid("ba8bf0b0-54a7-4300-9edd-b715116e7a07"), typeof (int),
			           		                      "Request2.SCo_Код (Аварии)"),
			           		SvTagDescription.GetR(new Guid("7f97a727-9ff8-4c23-81ea-f7977fbcfb94"), typeof (int),
			           		                      "Request2.SCo_Код (SENS)"),
			           		SvTagDescription.GetR(new Guid("2dbac82d-e5a0-4f1d-8109-afbd72aa1977"), typeof (short),
			           		                      "Request2.SCo_Код (Состояние)"),
			           		SvTagDescription.GetR(new Guid("db233ea3-532b-4578-8c70-8da16398895f"), typeof (int),
			           		                      "Request2.SCo_Код (Отключение)"),
			           		SvTagDescription.GetR(new Guid("c7ba0be4-c431-4b25-ac23-a4e7c2b02811"), typeof (int),
			           		                      "Request2.SCo_Код (Расположение)"),
			           		SvTagDescription.GetR(new Guid("bf9016f6-7cd2-40df-9b80-a7dfbc45347b"), typeof (int),
			           		                      "Request2.SCo_Код (Программа)"),
			           		SvTagDescription.GetR(new Guid("979259b0-c0df-45c2-921e-43ca3e26f3ab"), typeof (int),
			           		                      "Request2.SCo_Код (MV)"),
			           		SvTagDescription.GetR(new Guid("c0f7dd35-c9d6-484a-b47b-6da6454a23ed"), typeof (float),
			           		                      "Request2.SCo_t_(наружная)"),
			           		SvTagDescription.GetR(new Guid("31fd4762-07de-46d6-8b8c-ceab44aceb94"), typeof (float),
			           		                      "Request2.SCo_t_(канала)"),
			           		SvTagDescription.GetR(new Guid("37a29e60-382c-4e48-8abc-22713b43de8f"), typeof (float),
			           		                      "Request2.SCo_t_(обр_воды)"),
			           		SvTagDescription.GetR(new Guid("f61323f5-05a2-4c41-bc42-bb4fbdfd4fb8"), typeof (float),
			           		                      "Request2.SCo_t_(помещения)"),
			           		SvTagDescription.GetR(new Guid("423a29bb-472e-4b59-bc98-c176be392f67"), typeof (float),
			           		                      "Request2.SCo_t_(вытяжки)"),
			           		SvTagDescription.GetR(new Guid("0e1dd872-f7d5-4e8f-bf68-ce7e15f405bf"), typeof (float),
			           		                      "Request2.SCo_Влажность"),
			           		SvTagDescription.GetR(new Guid("4e623b98-4bac-43f8-96a2-9f94aead43b4"), typeof (float),
			           		                      "Request2.SCo_Расход_Приток"),
			           		SvTagDescription.GetR(new Guid("4c83b8f8-c845-41c4-bc4d-ef48777f2f1e"), typeof (float),
			           		                      "Request2.SCo_Расход_Вытяжка"),
			           		SvTagDescription.GetR(new Guid("1bf25256-5019-477f-ae75-3c071753da01"), typeof (float),
			           		                      "Request2.SCo_CO2"),
			           		SvTagDescription.GetR(new Guid("248c3f0e-e416-4fea-80b1-7285652d0eb4"), typeof (float),
			           		                      "Request2.SCo_PDS_Рекуперат"),
			           		SvTagDescription.GetR(new Guid("913cfb8d-a40e-4ffa-a29f-ee6d63954948"), typeof (float),
			           		                      "Request2.SCo_t_(обр_воды2)"),
			           		/// Controller settings from SCADA
			           		SvTagDescription.GetR(new Guid("986B4BEA-4574-42B0-94C9-CF2F4B01F48A"), typeof (float),
			           		                      "Request2.SCo_Уставка_t"),
			           		SvTagDescription.GetR(new Guid("711DC57F-0580-44AB-BBD4-30575A75D912"), typeof (float),
			           		                      "Request2.SCo_Уставка_h"),
			           		SvTagDescription.GetR(new Guid("E094D746-DDAD-432C-A0E1-1CD975BA6DEC"), typeof (float),
			           		                      "Request2.SCo_Уставка_CO2"),
			           		SvTagDescription.GetR(new Guid("FC9E73C5-3945-4A40-A6A1-20C8AEA04164"), typeof (short),
			           		                      "Request2.SCo_Уставка_tзл"),
			           		SvTagDescription.GetR(new Guid("9A5D9529-D321-4088-8E29-07979F36210B"), typeof (short),
			           		                      "Request2.SCo_Уставка_ВГ"),
			           		SvTagDescription.GetR(new Guid("756011E6-1913-45D1-8E16-C666AD76FCAC"), typeof (short),
			           		                      "Request2.SCo_Уставка_РЗВ"),
			           		SvTagDescription.GetR(new Guid("F1E26799-3FE9-49F4-8670-D41C06967AA9"), typeof (short),
			           		                      "Request2.SCo_Уставка_ВКЛ"),
			           		SvTagDescription.GetR(new Guid("CF97BB03-6D4A-418B-8860-D97694E5FE26"), typeof (float),
			           		                      "Request2.SCo_Уставка_Задатчик"),
			           		SvTagDescription.GetR(new Guid("103D8462-514D-411C-9E40-BD1664A72E69"), typeof (float),
			           		                      "Request2.SCo_max_(Уст_t)"),
			           		SvTagDescription.GetR(new Guid("BCDE8A4B-F01F-44C6-85E4-FA20ABD63FBB"), typeof (float),
			           		                      "Request2.SCo_min_(Уст_t)"),
			           		SvTagDescription.GetR(new Guid("9C77C96F-5859-4EAF-AFB7-731633960891"), typeof (float),
			           		                      "Request2.SCo_max_(Уст_h)"),
			           		SvTagDescription.GetR(new Guid("E39BD735-8DB8-41F1-8908-439C9B3EDB0D"), typeof (float),
			           		                      "Request2.SCo_min_(Уст_h)"),
			           		SvTagDescription.GetR(new Guid("CC71D494-05B7-4856-98C2-27094773DDCF"), typeof (float),
			           		                      "Request2.SCo_max_(Уст_CO2)"),
			           		SvTagDescription.GetR(new Guid("F4B351A0-4B01-4CBA-A478-03C33E583ADB"), typeof (float),
			           		                      "Request2.SCo_min_(Уст_CO2)"),
			           		SvTagDescription.GetR(new Guid("B215295A-DB60-44BF-AA19-BEB827DB6AD0"), typeof (short),
			           		                      "Request2.SCo_max_(Уст_tзл)"),
			           		SvTagDescription.GetR(new Guid("4A1DC3EA-E907-4CBA-AE10-DE56B73521DB"), typeof (short),
			           		                      "Request2.SCo_min_(Уст_tзл)"),
			           		SvTagDescription.GetR(new Guid("D11FED66-1159-4D78-BCAB-EB9365257C2D"), typeof (float),
			           		                      "Request2.SCo_max_(Задатчик)"),
			           		SvTagDescription.GetR(new Guid("FEB08B62-4221-4C75-96CE-AF72D3B6E018"), typeof (float),
			           		                      "Request2.SCo_min_(Задатчик)"),
			           		/// Status from SCADA
			           		SvTagDescription.GetR(new Guid("f255f369-8e6d-4f77-9acb-032979d1038c"), typeof (short),
			           		                      "Request2.SCo_Status_ЖП"),
			           		SvTagDescription.GetR(new Guid("7f3ac1c7-0d85-446b-8291-377401fdda60"), typeof (short),
			           		                      "Request2.SCo_Status_ЖВ"),
			           		SvTagDescription.GetR(new Guid("8ff253c6-24e7-4ddb-9313-6eb0ed1a3671"), typeof (short),
			           		                      "Request2.SCo_Status_ВП"),
			           		SvTagDescription.GetR(new Guid("41f2e588-f573-4b5c-9981-c98764a0474d"), typeof (short),
			           		                      "Request2.SCo_Status_ВВ"),
			           		SvTagDescription.GetR(new Guid("61b839ff-f671-4d29-9e9e-a878d3c65432"), typeof (short),
			           		                      "Request2.SCo_Status_ВоКал"),
			           		SvTagDescription.GetR(new Guid("6053ac5a-05ad-4e30-a45c-836700d3d4c5"), typeof (short),
			           		                      "Request2.SCo_Status_Насос"),
			           		SvTagDescription.GetR(new Guid("ba400de9-bc2c-44b3-9964-0341df265eb9"), typeof (short),
			           		                      "Request2.SCo_Status_ЭКал"),
			           		SvTagDescription.GetR(new Guid("1f09426c-c8a8-4270-92f7-41485ea22b2f"), typeof (short),
			           		                      "Request2.SCo_Status_Рекуп"),
			           		SvTagDescription.GetR(new Guid("7da21b57-86c7-49f2-88b2-87d36446618f"), typeof (short),
			           		                      "Request2.SCo_Status_СмЗасл"),
			           		SvTagDescription.GetR(new Guid("1d1126e4-3307-4129-8452-c3806b00b583"), typeof (short),
			           		                      "Request2.SCo_Status_Увлаж"),
			           		SvTagDescription.GetR(new Guid("ff2e7342-5cb7-434a-ad71-f014eb0fcf7b"), typeof (short),
			           		                      "Request2.SCo_Status_Охлад"),
			           		SvTagDescription.GetR(new Guid("0e898fb7-4451-4e57-9b1c-da3c5bbac72d"), typeof (short),
			           		                      "Request2.SCo_%ВоКал"),
			           		SvTagDescription.GetR(new Guid("8288c08a-ea6a-448a-a625-41686d9fb04e"), typeof (short),
			           		                      "Request2.SCo_%ЭКал"),
			           		SvTagDescription.GetR(new Guid("cececa99-8bb0-43ab-b7cf-25e33266141a"), typeof (short),
			           		                      "Request2.SCo_СтЭКал"),
			           		SvTagDescription.GetR(new Guid("bc935e59-46d4-4b40-a928-83ffcb42a62a"), typeof (short),
			           		                      "Request2.SCo_%Рекуп"),
			           		SvTagDescription.GetR(new Guid("a8be2e24-e68a-438f-b9fb-9fbda378fc27"), typeof (short),
			           		                      "Request2.SCo_%СмЗасл"),
			           		SvTagDescription.GetR(new Guid("1a09eef3-5548-42f0-9c9b-22fb8461ed0b"), typeof (short),
			           		                      "Request2.SCo_%Охл"),
			           		SvTagDescription.GetR(new Guid("e4fd7b3f-3e9d-4d9f-8e2e-500700f9747e"), typeof (short),
			           		                      "Request2.SCo_%Увл"),
			           		SvTagDescription.GetR(new Guid("d5d5a7ba-da15-4328-af71-4a90ec56b72a"), typeof (short),
			           		                      "Request2.SCo_%ВП"),
			           		SvTagDescription.GetR(new Guid("0fd285f5-11f5-4471-a412-4af51306ae27"), typeof (short),
			           		                      "Request2.SCo_%ВВ"),
			           		/// Controller settings to SCADA
			           		SvTagDescription.GetRW(new Guid("189D238B-DBE8-470C-936D-9C1ECA94C726"), typeof (float),
			           		                       "Request3.SCi_Уставка_t"),
			           		SvTagDescription.GetRW(new Guid("B4E7473E-A2C1-4937-9C3F-96860307063A"), typeof (float),
			           		                       "Request3.SCi_Уставка_h"),
			           		SvTagDescription.GetRW(new Guid("D3B855E4-7772-482A-830A-56D97EB41794"), typeof (float),
			           		                       "Request3.SCi_Уставка_CO2"),
			           		SvTagDescription.GetRW(new Guid("D1B51AE9-E169-4953-A9BE-FCA91B47C3EE"), typeof (short),
			           		                       "Request3.SCi_Уставка_tзл"),
			           		SvTagDescription.GetRW(new Guid("E5159A5D-055A-43BC-99AC-D2CDE792DF79"), typeof (short),
			           		                       "Request3.SCi_Уставка_ВГ"),
			           		SvTagDescription.GetRW(new Guid("173CFDA1-C7AD-4E80-A638-A29210598C95"), typeof (short),
			           		                       "Request3.SCi_Уставка_ВКЛ"),
			           		SvTagDescription.GetRW(new Guid("157B37BB-6485-43FD-A112-B865AADA0D9B"), typeof (short),
			           		                       "Request3.SCi_Уставка_РЗВ"),
			           		SvTagDescription.GetRW(new Guid("9A11C664-1BA2-4907-94F0-80A0CA996598"), typeof (int),
			           		                       "Request3.SCi_Сброс аварии (XX)"),
			           	};
			// The array keeps the order of the literals above. The last block has eight GetRW
			// entries under Request3, and its Уставка names repeat suffixes from the GetR entries
			// under Request2, each with its own Guid. Example: Request2.SCo_Уставка_t and
			// Request3.SCi_Уставка_t differ in prefix, access and Guid, so a suffix alone does not
			// identify an entry.
			return list;
		}

		/// <summary>
		/// Owen02 variant: the shared Owen list with two entries appended at its end, a GetRW
		/// ushort tag followed by a GetR float tag.
		/// </summary>
		public static SvTagDescription[] GetDefaultOwen02TagDescriptions()
		{
			// The base getter allocates a fresh array on each call. Because of that, the appends
			// below never change what GetDefaultOwenTagDescriptions or the Owen04 getter return.
			var array = GetDefaultOwenTagDescriptions();
			// The array is copied into a List because arrays have a fixed length and cannot take
			// Add. The list starts with the 44 base entries in their original order.
			var list = new List<SvTagDescription>(array);
			// Appended after the base entries, so the base entries keep indices 0 to 43 and this
			// entry takes index 44.
			list.Add(SvTagDescription.GetRW(new Guid("43BE69AA-9974-400B-8508-313228BB682E"), typeof(ushort), "Разреш Дост"));
			// Takes index 45, the last position, because it is added after the entry above.
			list.Add(SvTagDescription.GetR(new Guid("FEAE938C-6C84-437A-98DA-7FC0B008C4E9"), typeof(float), "Уставка Тобр"));
			// ToArray returns a new array of 46 entries (44 base plus 2), and the temporary List
			// is then dropped.
			return list.ToArray();
		}

		/// <summary>
		/// Owen04 variant: the same 44 base entries followed by one GetRW ushort entry, giving 45
		/// in total.
		/// </summary>
		public static SvTagDescription[] GetDefaultOwen04TagDescriptions()
		{
			// This is the same copy-then-append pattern as the Owen02 getter. The two variants
			// differ only in what they append, so any edit to the base list reaches both.
			var array = GetDefaultOwenTagDescriptions();
			var list = new List<SvTagDescription>(array);
			// Takes index 44, the same position where the Owen02 variant puts its first extra
			// entry. Position alone therefore does not identify an entry across the two variants;
			// the Guid or name does.
			list.Add(SvTagDescription.GetRW(new Guid("B7C99EED-90F2-4544-99D6-D9945B4A9FE4"), typeof(ushort), "Пароль"));
			return list.ToArray();
		}

		/// <summary>
		/// Base list shared by both Owen variants and also public on its own. Unlike the Segnetics
		/// names, these names carry no RequestN. prefix. It mixes float, string and ushort value
		/// types. Of its 44 entries, seven are GetRW: six float settings plus Тек Сост. The rest
		/// are GetR.
		/// </summary>
		public static SvTagDescription[] GetDefaultOwenTagDescriptions()
		{
			// Built from literals on every call. The numbered groups run 1 to 6 for the two state
			// groups and 1 to 8 for the inputs and sensor types. The order written here is the
			// order callers and the Owen variants see.
			var list = new[]
			           	{
			           		SvTagDescription.GetR(new Guid("3EA507A5-224F-471D-9C5F-2848473A203E"), typeof (float),
			           		                      "Сост ВУ1"),
			           		SvTagDescription.GetR(new Guid("C452C2C8-982D-44CC-B98B-946AF59D235E"), typeof (float),
			           		                      "Сост ВУ2"),
			           		SvTagDescription.GetR(new Guid("5F8E0D2D-B22C-4D56-8B1B-2C092DECFFAF"), typeof (float),
			           		                      "Сост ВУ3"),
			           		SvTagDescription.GetR(new Guid("C6D5D3CB-EA2D-427A-91CC-47738B30F436"), typeof (float),
			           		                      "Сост ВУ4"),
			           		SvTagDescription.GetR(new Guid("B860CE07-D161-4938-A2F3-5F3F4EC26CFD"), typeof (float),
			           		                      "Сост ВУ5"),
			           		SvTagDescription.GetR(new Guid("B86E33DE-3356-4A85-8001-A14CA891C600"), typeof (float),
			           		                      "Сост ВУ6"),
			           		SvTagDescription.GetR(new Guid("41E43916-60B0-41BE-8837-1C61C2479EF9"), typeof (float),
			           		                      "Безоп сост ВУ1"),
			           		SvTagDescription.GetR(new Guid("7E2A6117-11AB-405C-86DC-824EE416E35A"), typeof (float),
			           		                      "Безоп сост ВУ2"),
			           		SvTagDescription.GetR(new Guid("BC644A0A-DAB3-430A-9BF1-9B9F6473FA0E"), typeof (float),
			           		                      "Безоп сост ВУ3"),
			           		SvTagDescription.GetR(new Guid("7B1F98CE-C4DE-455F-9A5E-A411C285737B"), typeof (float),
			           		                      "Безоп сост ВУ4"),
			           		SvTagDescription.GetR(new Guid("D8989560-461B-43BA-AD14-8A0AE9EF4974"), typeof (float),
			           		                      "Безоп сост ВУ5"),
			           		SvTagDescription.GetR(new Guid("9942450D-1CAC-4024-BF69-40A0EA68B352"), typeof (float),
			           		                      "Безоп сост ВУ6"),
			           		SvTagDescription.GetR(new Guid("8E5742D4-2D80-422F-8169-9C181012E390"), typeof (float),
			           		                      "Вход 1"),
			           		SvTagDescription.GetR(new Guid("F726591E-45EC-4CCD-A13C-EC9B6C935BB4"), typeof (float),
			           		                      "Вход 2"),
			           		SvTagDescription.GetR(new Guid("9AA86138-12BE-4622-936D-208927E73BF8"), typeof (float),
			           		                      "Вход 3"),
			           		SvTagDescription.GetR(new Guid("65F1D333-EB37-4E8C-A9AA-F9897BE91D5A"), typeof (float),
			           		                      "Вход 4"),
			           		SvTagDescription.GetR(new Guid("CF7F1BE8-68C9-406B-A4F1-971F9C8B548E"), typeof (float),
			           		                      "Вход 5"),
			           		SvTagDescription.GetR(new Guid("0AE2D445-F315-43F1-B8C6-67BD3584CFB9"), typeof (float),
			           		                      "Вход 6"),
			           		SvTagDescription.GetR(new Guid("6EB67EB6-AE69-4132-AA27-2AE76C27A698"), typeof (float),
			           		                      "Вход 7"),
			           		SvTagDescription.GetR(new Guid("01764595-C9FC-493A-A8B7-EF96149E6D23"), typeof (float),
			           		                      "Вход 8"),
			           		SvTagDescription.GetR(new Guid("BD82B3D0-3C3E-4CA8-A5D0-7EBF023E35D5"), typeof (string),
			           		                      "Имя устройства"),
			           		SvTagDescription.GetR(new Guid("4C6C3ADD-BDC7-4E73-B711-C317BA0B7D50"), typeof (string),
			           		                      "Версия прошивки"),
			           		SvTagDescription.GetR(new Guid("591DAF69-85CD-48EC-BDA9-D4E2A42773F9"), typeof (string),
			           		                      "Версия Программы"),
			           		SvTagDescription.GetRW(new Guid("6136F9B3-2906-44BF-8306-DF1052DBB100"), typeof (float),
			           		                       "Уставк Тпр ЗД"),
			           		SvTagDescription.GetRW(new Guid("3FA853D3-B168-41F4-97A3-D45B0C42B7EB"), typeof (float),
			           		                       "Уставк Тпр ЗН"),
			           		SvTagDescription.GetRW(new Guid("86ACB809-8AF6-4DE5-AE31-EF85C5193B57"), typeof (float),
			           		                       "Уставк Тпр Л"),
			           		SvTagDescription.GetRW(new Guid("63044DB9-0E7F-44CA-B417-E13B042CC259"), typeof (float),
			           		                       "Тзима/лето"),
			           		SvTagDescription.GetRW(new Guid("08C695CE-E5BE-40A0-BAE2-323457BCB8CD"), typeof (float), "Тнач охл"),
			           		SvTagDescription.GetRW(new Guid("55D25357-9E7C-4C16-BE67-202E110A1094"), typeof (float),
			           		                       "Тпрогр ВК"),
			           		SvTagDescription.GetR(new Guid("9F579CEC-0ABE-4E49-9780-2E0FD1AD7B32"), typeof (float),
			           		                      "Уставка Тпр"),
			           		SvTagDescription.GetR(new Guid("5222D665-0659-4414-88E1-28C6B8C8368E"), typeof (float),
			           		                      "Выход хол"),
			           		SvTagDescription.GetR(new Guid("BB9F36E3-D4E3-409B-A481-6905528F9E2D"), typeof (float),
			           		                      "Выход нагр"),
			           		SvTagDescription.GetR(new Guid("D94D32BE-B7FA-4F3B-B1F2-3F47D3971F60"), typeof (ushort),
			           		                      "Сост Дискр Вх"),
			           		SvTagDescription.GetR(new Guid("5953BC13-C466-495F-8968-6E08F8895E9D"), typeof (ushort),
			           		                      "Тип датчика 1"),
			           		SvTagDescription.GetR(new Guid("FC9854AF-201F-4E77-84DE-8DE2FBB03385"), typeof (ushort),
			           		                      "Тип датчика 2"),
			           		SvTagDescription.GetR(new Guid("C4FE6718-0559-42BD-85F2-E6820AE23F5C"), typeof (ushort),
			           		                      "Тип датчика 3"),
			           		SvTagDescription.GetR(new Guid("D9BABD1E-CE95-47FA-8CF9-6E17ED4CFEF9"), typeof (ushort),
			           		                      "Тип датчика 4"),
			           		SvTagDescription.GetR(new Guid("7D973D4A-F019-4709-9F53-1872D3FDAC14"), typeof (ushort),
			           		                      "Тип датчика 5"),
			           		SvTagDescription.GetR(new Guid("5C0457ED-1E11-48B6-B9C3-BD2C0DA1771D"), typeof (ushort),
			           		                      "Тип датчика 6"),
			           		SvTagDescription.GetR(new Guid("A1FAE3A1-F11E-4390-A4EE-706169A3772D"), typeof (ushort),
			           		                      "Тип датчика 7"),
			           		SvTagDescription.GetR(new Guid("8F3ABDDA-22BA-4A88-99D1-172FCC09F56D"), typeof (ushort),
			           		                      "Тип датчика 8"),
			           		SvTagDescription.GetR(new Guid("9CCA05F4-5124-430B-AD0C-F862D2ACA28D"), typeof (ushort),
			           		                      "Сост ВУ МР1"),
			           		SvTagDescription.GetRW(new Guid("7F326312-471F-4D6F-A6AE-73A4FB8FD5B5"), typeof (ushort), "Тек Сост"),
			           		SvTagDescription.GetR(new Guid("27D56E53-5439-4C5D-9C0E-A4DA90945B65"), typeof (ushort),
			           		                      "Тип охладителя"),
			           	};
			// Returns the 44-entry array directly. Each variant copies it into its own List before
			// appending, so this array itself is never enlarged.
			return list;
		}

		/// <summary>
		/// Used for the User type, for types with no dictionary entry, and as the error fallback.
		/// Each call returns a new zero-length array rather than null, so callers can iterate
		/// SvTagDescriptions without a null check.
		/// </summary>
		public static SvTagDescription[] GetEmptyTagDescriptions()
		{
			var list = new SvTagDescription[]
			           	{
			           	};
			return list;
		}
	}
}
