/*
 * Provides the data types behind a hardware-inventory report. The two condition-statement classes
 * are serializable, change-notifying models for the criterion rows; the hardware one turns its
 * class, field, operator and text into a SELECT query. HardwareInventoryReport holds a list of
 * those statements. Generate runs each query against a collection through ReportUtils, joins the
 * results with the logical operators and group markers in a ListExpression, and attaches
 * per-device property columns. The report saves itself with BinaryFormatter through
 * MIKReportImp.Save, loads through ReportSerializationBinder, which limits the types that may be
 * created, and exports the last result as CSV.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Controls;
using IXVEVO.Server.MIK.Logger;
using System.Runtime.CompilerServices;

namespace IXVEVO.Server.MIK.Report
{
	#region hwi-condition

	/// <summary>
	/// Serialized as part of a saved report's criteria list; the PropertyChanged event is marked
	/// NonSerialized, so no UI handlers are written to the file.
	/// </summary>
	[Serializable]
	public class HardwareInventoryConditionStatement : IReportConditionStatement, INotifyPropertyChanged
	{
		private ConditionSelectionGroup selectionGroup = ConditionSelectionGroup.None;
		private string className;
		private List<HardwareInventoryProperty> hwiProperties;
		private HardwareInventoryProperty selectedProperty;
		private HardwareInventoryCondition condition;
		private bool showLogicalOperator;
		private bool isPartOfGroup;
		private bool isSelected;

		/// <summary>
		/// A non-None group marks the row as selected; the field list is fetched for className at
		/// once, but field is kept as given, without being checked against that list.
		/// </summary>
		public HardwareInventoryConditionStatement(ConditionSelectionGroup group, LogicalOperator selectionCondition, string className, HardwareInventoryProperty field,
			HardwareInventoryCondition condition, string input, bool showLogicalOperator = true)
		{
			this.SelectionGroup = group;
			if (group == ConditionSelectionGroup.None)
			{
				this.IsSelected = false;
			}
			else
			{
				this.IsSelected = true;
			}
			this.LogicalOperator = selectionCondition;
			this.className = className;
			this.hwiProperties = ReportUtils.GetHardwareInventoryProperties(className);
			this.selectedProperty = field;
			this.condition = condition;
			this.Text = input;
			this.showLogicalOperator = showLogicalOperator;
		}

		public ConditionSelectionGroup SelectionGroup
		{
			get
			{
				return this.selectionGroup;
			}
			set
			{
				this.selectionGroup = value;
				NotifyPropertyChanged("SelectionGroup");
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				isSelected = value;
				NotifyPropertyChanged("IsSelected");
			}
		}

		public LogicalOperator LogicalOperator { get; set; }

		/// <summary>
		/// A new two-item list is built on every read.
		/// </summary>
		public List<LogicalOperator> LogicalOperatorList
		{
			get
			{
				return new List<LogicalOperator>() { LogicalOperator.And, LogicalOperator.Or };
			}
		}

		public string ClassName
		{
			get
			{
				return this.className;
			}

			set
			{
				// The new class reloads the field list and selects its first field, which raises
				// ConditionList, and then clears Text. If the class has no properties, Field keeps
				// its previous value.
				this.className = value;
				this.hwiProperties = ReportUtils.GetHardwareInventoryProperties(this.className);
				if (this.hwiProperties.Count > 0) this.Field = this.hwiProperties[0];
				NotifyPropertyChanged("FieldList");
				this.Text = "";
				// Text is an auto-property that raises nothing itself, so every setter that
				// changes it must raise "Text" explicitly.
				NotifyPropertyChanged("Text");
			}
		}

		public List<string> ClassNameList
		{
			get
			{
				return ReportUtils.GetHardwareInventoryClasses();
			}
		}

		public HardwareInventoryProperty Field
		{
			get
			{
				return this.selectedProperty;
			}

			set
			{
				this.selectedProperty = value;
				NotifyPropertyChanged("Field");
				NotifyPropertyChanged("ConditionList");
			}
		}

		public List<HardwareInventoryProperty> FieldList
		{
			get
			{
				return this.hwiProperties;
			}
			set
			{
				this.hwiProperties = value;
			}
		}

		/// <summary>
		/// The operators depend on the field's data type; null, for no field or for an unhandled
		/// type, makes OperatorComboboxEnableConverter disable the operator box, because null is
		/// not IEnumerable.
		/// </summary>
		public List<HardwareInventoryCondition> ConditionList
		{
			get
			{
				if (Field == null)
				{
					//There is no field selected. 
					return null;
				}
				switch (Field.DataType)
				{
					case HardwareInventoryPropertyDataType.String:
						return HardwareInventoryOperatorList.conditionsForStringType;
					case HardwareInventoryPropertyDataType.Number:
						return HardwareInventoryOperatorList.conditionsForNumberType;
					case HardwareInventoryPropertyDataType.DateTime:
						return HardwareInventoryOperatorList.conditionsForDateTimeType;
					default:
						return null;
				}
			}
		}

		public HardwareInventoryCondition Condition
		{
			get
			{
				return this.condition;
			}
			set
			{
				this.condition = value;
				NotifyPropertyChanged("Condition");
			}
		}

		public string Text { get; set; }

		public bool ShowLogicalOperator
		{
			get
			{
				return showLogicalOperator;
			}
			set
			{
				showLogicalOperator = value;
				NotifyPropertyChanged("ShowLogicalOperator");
			}
		}

		/// <summary>
		/// Requires a non-null Field; IsValid checks this. Any condition other than the four
		/// handled cases yields an empty string. Example: field Size of type Number, Equal, Text "
		/// 12.50 " gives "SELECT * FROM &lt;mapped class&gt; WHERE Size = 12.50". Contain with Text
		/// "a'b" gives "... WHERE Name LIKE '%a\'b%'".
		/// </summary>
		public string Query
		{
			get
			{
				string sClassName = ReportUtils.GetHardareInventoryClassName(ClassName);
				HardwareInventoryProperty property = Field;
				string sHwiPropertyName = property.Name;
				// String and date values are escaped and wrapped in quotes; numbers take the
				// FormatNumericValue path from the raw Text instead.
				string sInput = EscapeQueryValue(Text);
				HardwareInventoryCondition condition = Condition;
				HardwareInventoryPropertyDataType dataType = property.DataType;
				string result = "";
				switch (condition)
				{
					case HardwareInventoryCondition.Contain:
						result = string.Format("SELECT * FROM {0} WHERE {1} LIKE '%{2}%'", sClassName, sHwiPropertyName, sInput);
						break;
					case HardwareInventoryCondition.NotContain:
						result = string.Format("SELECT * FROM {0} WHERE {1} NOT LIKE '%{2}%'", sClassName, sHwiPropertyName, sInput);
						break;
					case HardwareInventoryCondition.Equal:
						if (dataType == HardwareInventoryPropertyDataType.String)
						{
							result = string.Format("SELECT * FROM {0} WHERE {1} = '{2}'", sClassName, sHwiPropertyName, sInput);
						}
						else if (dataType == HardwareInventoryPropertyDataType.DateTime)
						{
							result = string.Format("SELECT * FROM {0} WHERE {1} = '{2}'", sClassName, sHwiPropertyName, sInput);
						}
						else
						{
							//int
							result = string.Format("SELECT * FROM {0} WHERE {1} = {2}", sClassName, sHwiPropertyName, FormatNumericValue(Text));
						}
						break;
					case HardwareInventoryCondition.NotEqual:
						if (dataType == HardwareInventoryPropertyDataType.String)
						{
							result = string.Format("SELECT * FROM {0} WHERE {1}<>'{2}'", sClassName, sHwiPropertyName, sInput);
						}
						else if (dataType == HardwareInventoryPropertyDataType.DateTime)
						{
							result = string.Format("SELECT * FROM {0} WHERE {1}<>'{2}'", sClassName, sHwiPropertyName, sInput);
						}
						else
						{
							//int
							result = string.Format("SELECT * FROM {0} WHERE {1}<>{2}", sClassName, sHwiPropertyName, FormatNumericValue(Text));
						}
						break;
				}
				return result;
			}
		}

		private static string EscapeQueryValue(string value)
		{
			if (value == null)
			{
				return null;
			}
			// Backslashes are doubled before quotes are escaped, so the backslash added for a
			// quote is not doubled again; C:\x' becomes C:\\x\'.
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		/// <summary>
		/// Only an optional sign, digits and one decimal point parse, in the invariant culture.
		/// "-3.0" is emitted as -3.0, while "1,000" or "1e3" fails and becomes the quoted string
		/// '1,000'. Null becomes '' because EscapeQueryValue passes null through.
		/// </summary>
		private static string FormatNumericValue(string value)
		{
			decimal number;
			if (value != null && decimal.TryParse(value.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
			{
				return number.ToString(CultureInfo.InvariantCulture);
			}
			return "'" + EscapeQueryValue(value) + "'";
		}

		public bool IsPartOfGroup
		{
			get
			{
				return isPartOfGroup;
			}
			set
			{
				this.isPartOfGroup = value;
				this.NotifyPropertyChanged("IsPartOfGroup");
			}
		}

		/// <summary>
		/// Field-targeted NonSerialized keeps the subscriber list out of the binary file, so a
		/// deserialized statement has no handlers.
		/// </summary>
		[field: NonSerialized()]
		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	#endregion hwi-condition

	#region bulletin-condition

	[Serializable]
	public class BulletinConditionStatement : IReportConditionStatement, INotifyPropertyChanged
	{
		private ConditionSelectionGroup selectionGroup = ConditionSelectionGroup.None;
		private string collectionName;
		private List<ComputerProduct> platformNames;
		private ComputerProduct selectedPlatform;
		/// <summary>
		/// The fixed set of operators offered; ConditionList returns this same instance whenever
		/// platforms exist.
		/// </summary>
		private List<BulletinCondition> conditions = new List<BulletinCondition>() { BulletinCondition.Contain, BulletinCondition.Equal, BulletinCondition.NotContain, BulletinCondition.NotEqual };
		private BulletinCondition condition;
		private bool showLogicalOperator;
		private bool isPartOfGroup;
		private bool isSelected;

		public BulletinConditionStatement(ConditionSelectionGroup group, LogicalOperator selectionCondition, string collectionName, ComputerProduct platformName, BulletinCondition condition, string text, bool showLogicalOperator = true)
		{
			this.SelectionGroup = group;
			if (group == ConditionSelectionGroup.None)
			{
				this.IsSelected = false;
			}
			else
			{
				this.IsSelected = true;
			}
			this.LogicalOperator = selectionCondition;
			this.collectionName = collectionName;
			this.platformNames = ReportUtils.GetComputerProductsFromDeviceCollection(collectionName);
			this.selectedPlatform = platformName;
			this.condition = condition;
			this.Text = text;
			this.showLogicalOperator = showLogicalOperator;


		}

		public ConditionSelectionGroup SelectionGroup
		{
			get
			{
				return this.selectionGroup;
			}
			set
			{
				this.selectionGroup = value;
				this.NotifyPropertyChanged("SelectionGroup");
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				isSelected = value;
				NotifyPropertyChanged("IsSelected");
			}
		}

		public LogicalOperator LogicalOperator { get; set; }

		public List<LogicalOperator> LogicalOperatorList
		{
			get
			{
				return new List<LogicalOperator>() { LogicalOperator.And, LogicalOperator.Or };
			}
		}

		public string DeviceCollection
		{
			get
			{
				return this.collectionName; ;
			}

			set
			{
				// The new collection reloads its platforms and selects the first one, whose setter
				// raises ConditionList and Condition. With no platforms, Platform keeps its old
				// value.
				this.collectionName = value;
				this.platformNames = ReportUtils.GetComputerProductsFromDeviceCollection(collectionName); ;
				if (platformNames.Count > 0) this.Platform = platformNames[0];
				NotifyPropertyChanged("Platforms");
			}
		}

		public List<string> DeviceCollections
		{
			get
			{
				return ReportUtils.GetAllCollectionNames();
			}
		}

		public ComputerProduct Platform
		{
			get
			{
				return this.selectedPlatform;
			}

			set
			{
				// A platform that is null or has an empty ModelName clears the input text and
				// raises "Text".
				selectedPlatform = value;
				if (selectedPlatform == null || selectedPlatform.ModelName == null || selectedPlatform.ModelName == "")
				{
					//if no product, clear input
					Text = "";
					NotifyPropertyChanged("Text");
				}
				this.NotifyPropertyChanged("Platform");
				this.NotifyPropertyChanged("ConditionList");
				this.NotifyPropertyChanged("Condition");
			}
		}

		public List<ComputerProduct> Platforms
		{
			get
			{
				return this.platformNames;
			}
			set
			{
				platformNames = value;
			}
		}

		public List<BulletinCondition> ConditionList
		{
			get
			{
				// An empty list, instead of null, keeps the operator box bound but disables it
				// through its enable converter.
				if (platformNames == null || platformNames.Count == 0)
				{
					return new List<BulletinCondition>();
				}
				return conditions;
			}
		}

		public BulletinCondition Condition
		{
			get
			{
				return this.condition;
			}
			set
			{
				this.condition = value;
				this.NotifyPropertyChanged("Condition");
			}
		}

		public string Text { get; set; }

		public bool ShowLogicalOperator
		{
			get
			{
				return showLogicalOperator;
			}
			set
			{
				showLogicalOperator = value;
				NotifyPropertyChanged("ShowLogicalOperator");
			}
		}

		/// <summary>
		/// Always empty, so this statement kind contributes no query text.
		/// </summary>
		public string Query
		{
			get
			{
				return "";
			}
		}

		public bool IsPartOfGroup
		{
			get
			{
				return isPartOfGroup;
			}
			set
			{
				isPartOfGroup = value;
				NotifyPropertyChanged("IsPartOfGroup");
			}
		}

		[field: NonSerialized()]
		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	#endregion bulletin-condition

	#region mikreport-imp

	/// <summary>
	/// Base for saved reports. Name and LastUpdatedTime change only through Save, and the whole
	/// object graph of the subclass, including the protected fields, is what gets written.
	/// </summary>
	[Serializable]
	public abstract class MIKReportImp : IMIKReport
	{
		protected string collectionName;
		protected string name;
		protected DateTime lastUpdatedTime;
		public abstract string QueryString { get; }
		public abstract bool IsValid { get; }
		public abstract object ResultObject { get; }

		public abstract object Generate();
		public abstract bool Load(string sFilePath);
		public abstract bool Export(string sFilePath);

		public virtual string Name { get { return name; } }
		public virtual DateTime LastUpdatedTime { get { return lastUpdatedTime;} }
		public virtual string CollectionName { get { return collectionName; } set { this.collectionName = value; } }

		/// <summary>
		/// Writes to &lt;report folder&gt;/&lt;name&gt;.hwreport, e.g. "Lab" becomes Lab.hwreport.
		/// Name and time are set before serializing so that they are stored in the file, even if
		/// writing then fails. Errors are logged and return false.
		/// </summary>
		public virtual bool Save(string sReportName)
		{
			string sPath = ReportIOUtils.GetReportFolderPath();
			string sFilePath = Path.Combine(sPath, String.Format("{0}.{1}", sReportName, "hwreport"));
			name = sReportName;
			lastUpdatedTime = DateTime.Now;
			try
			{

				Directory.CreateDirectory(Path.GetDirectoryName(sFilePath));

				using (Stream stream = new FileStream(
				 sFilePath,
				 FileMode.Create,
				 FileAccess.Write))
				{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, this);
				stream.Dispose();
				}
				return true;
			}
			catch (Exception ex)
			{
				LogService.GetInstance().Error(ex);
				return false;
			}
		}
	}
	#endregion mikreport-imp

	#region hwi-report
	public class HardwareInventoryReportResult
	{
		/// <summary>
		/// Entries of the visibility map are keyed "Class.Property"; true means the column belongs
		/// to a chosen criterion.
		/// </summary>
		public List<DeviceInformation> DeviceInfoList { get; set; }
		public Dictionary<string, bool> AdditionalColumnVisibilityMap { get; set; }
	}

	[Serializable]
	public class HardwareInventoryReport : MIKReportImp
	{
		/// <summary>
		/// The result and the column cache are not saved; only the base fields and criteriaList go
		/// into the file.
		/// </summary>
		[NonSerialized()] private HardwareInventoryReportResult result;
		private List<HardwareInventoryConditionStatement> criteriaList = new List<HardwareInventoryConditionStatement>();
		[NonSerialized()] private Dictionary<GridViewColumn, bool> columnsCacheDictionary = new Dictionary<GridViewColumn, bool>();

		public HardwareInventoryReport()
		{
		}

		public HardwareInventoryReport(string collectionName, List<HardwareInventoryConditionStatement> criteriaList)
		{
			this.collectionName = collectionName;
			// The list is copied, so later changes to the caller's list do not affect the report;
			// the statement objects themselves are shared.
			this.criteriaList = new List<HardwareInventoryConditionStatement>(criteriaList);
		}

		/// <summary>
		/// Refills the existing dictionary in place, so the instance that Export iterates stays the
		/// same.
		/// </summary>
		public void SetColumnCacheDictionary(Dictionary<GridViewColumn, bool> dict)
		{
			if (columnsCacheDictionary != null)
			{
				columnsCacheDictionary.Clear();
			}
			foreach (KeyValuePair<GridViewColumn, bool> item in dict)
			{
				columnsCacheDictionary.Add(item.Key, item.Value);
			}
		}

		/// <summary>
		/// Each criterion except the last contributes an optional Start marker, its own query
		/// result, an optional End marker and then the operator of the next criterion; the last one
		/// contributes only its result. With four criteria and a group over the second and third,
		/// the sequence is r0, op1, Start, r1, op2, r2, End, op3, r3. The first criterion's
		/// operator is never read.
		/// </summary>
		public override object Generate()
		{
			this.result = new HardwareInventoryReportResult();

			List<DeviceInformation> deviceInfoList = new List<DeviceInformation>();
			Dictionary<string, bool> additionalPropertiesMap = new Dictionary<string, bool>();

			if (this.criteriaList == null || this.criteriaList.Count == 0)
			{
				// In this case result still holds a fresh HardwareInventoryReportResult whose
				// lists are null.
				return null;
			}

			ListExpression<DeviceInformation> expression = new ListExpression<DeviceInformation>();
			for (int i = 0; i < criteriaList.Count - 1; i++)
			{
				List<DeviceInformation> tmpResult = ReportUtils.GenerateHardwareInventoryReport(criteriaList[i].Query, this.collectionName);
				LogicalOperator op = criteriaList[i + 1].LogicalOperator;
				if (criteriaList[i].SelectionGroup == ConditionSelectionGroup.Start)
				{
					expression.Add(ConditionSelectionGroup.Start);
				}
				expression.Add(tmpResult);
				if (criteriaList[i].SelectionGroup == ConditionSelectionGroup.End)
				{
					expression.Add(ConditionSelectionGroup.End);
				}
				expression.Add(op);
			}
			List<DeviceInformation> tmpResult2 = ReportUtils.GenerateHardwareInventoryReport(criteriaList[criteriaList.Count - 1].Query, this.collectionName);
			expression.Add(tmpResult2);
			deviceInfoList = expression.Evaluate2();

			// Contains uses reference equality here, because the class does not override Equals,
			// so this removes only repeated instances of the same statement.
			var propertyClasscriteriaList = new List<HardwareInventoryConditionStatement>();
			foreach (var item in this.criteriaList)
			{
				if (!propertyClasscriteriaList.Contains(item))
				{
					propertyClasscriteriaList.Add(item);
				}
			}

			LogService.GetInstance().Info("Retrieving additional columns");
			// Every property of every criterion's class gets a hidden column, keyed like
			// "Disk.Size".
			foreach (var item in this.criteriaList)
			{
				var properties = ReportUtils.GetHardwareInventoryProperties(item.ClassName);
				foreach (HardwareInventoryProperty hwiProperty in properties)
				{
					string tmpName = item.ClassName + "." + hwiProperty.Name;
					if (!(additionalPropertiesMap.Keys.Contains(tmpName)))
						additionalPropertiesMap.Add(tmpName, false);
				}
			}

			foreach (var item in this.criteriaList)
			{
				// Field turns into its Name through ToString, so the chosen property's key matches
				// the one built above and is set to visible.
				string tmpName = item.ClassName + "." + item.Field;
				additionalPropertiesMap[tmpName] = true;
			}

			//1. get all the unique deviceId
			List<string> idList = new List<string>();
			foreach (DeviceInformation deviceInfo in deviceInfoList)
			{
				if (!idList.Contains(deviceInfo.DeviceId))
				{
					idList.Add(deviceInfo.DeviceId);
				}
			}

			//2. for every device, for every selected criteria, add additional info to device result
			foreach (string deviceID in idList)
			{
				// For each device, the n-th row of that device in deviceInfoList receives the n-th
				// property dictionary fetched for the criterion. A key already present throws
				// ArgumentException, which is logged, so the first value for a key is kept.
				foreach (var item in propertyClasscriteriaList)
				{
					string tmpClassName = ReportUtils.GetHardareInventoryClassName(item.ClassName);
					var fakeHardwareInventoryReportResuldDics = ReportUtils.GetAllHardwareInventoryPropertyValuesForClass(item, deviceID);
					int index = 0;
					foreach (DeviceInformation deviceInfo in deviceInfoList)
					{
						if (deviceInfo.DeviceId != deviceID)
						{
							continue;
						}
						var dic = fakeHardwareInventoryReportResuldDics[index];
						foreach (var kv in dic)
						{
							try
							{
								deviceInfo.AdditionalProperties.Add(kv.Key, new HardwareInventoryPropertyValue { Name = kv.Value.Name, Value = kv.Value.Value });
							}
							catch (ArgumentException e)
							{
								LogService.GetInstance().Error(e);
							}
						}
						index += 1;
					}
				}
			}

			this.result.AdditionalColumnVisibilityMap = ProcessColumnVisibilityMap(additionalPropertiesMap);
			result.DeviceInfoList = deviceInfoList;

			return result;
		}

		/// <summary>
		/// keep HPEC always exists, and remove the Hpec_Easy_Clean_Report_Data_ID property
		/// </summary>
		/// <param name="columnVisibilityMap"></param>
		/// <returns></returns>
		private Dictionary<string, bool> ProcessColumnVisibilityMap(Dictionary<string, bool> columnVisibilityMap)
		{
			// Only the first key is checked. When its class part is "HPEC", a new map is built in
			// which every key is visible, and the named ID column is then set to hidden, being
			// added if it was absent.
			int length = columnVisibilityMap.Count;
			if (length <= 0)
			{
				return columnVisibilityMap;
			}

			try
			{
				string firstItem = columnVisibilityMap.Keys.ElementAt(0);
				if (firstItem.Split('.')[0] == "HPEC")
				{
					Dictionary<string, bool> newColumnVisibilityMap = new Dictionary<string, bool>();

					for (int i = 0; i < length; i++)
					{
						newColumnVisibilityMap.Add(columnVisibilityMap.Keys.ElementAt(i), true);
					}
					newColumnVisibilityMap["HPEC.Easy_Clean_Report_Data_ID"] = false;

					return newColumnVisibilityMap;
				}
			}
			catch (Exception ex)
			{
				LogService.GetInstance().Error(ex);
			}

			return columnVisibilityMap;
		}

		/// <summary>
		/// Copies only name, collection and criteria from the file; lastUpdatedTime and the result
		/// are left as they were. A file holding another type fails the cast, is logged and returns
		/// false.
		/// </summary>
		public override bool Load(string sReportName)
		{
			string sPath = ReportIOUtils.GetReportFolderPath();
			string sFilePath = Path.Combine(sPath, String.Format("{0}.{1}", sReportName, "hwreport"));
			try
			{
				HardwareInventoryReport tmpReport;
				using (Stream stream = new FileStream(
								 sFilePath,
								 FileMode.Open,
								 FileAccess.Read))
				{
				BinaryFormatter formatter = new BinaryFormatter();
				// The binder is installed before Deserialize, so any type it rejects aborts
				// loading with a SerializationException.
				formatter.Binder = new ReportSerializationBinder();
				tmpReport = (HardwareInventoryReport)formatter.Deserialize(stream);
				stream.Dispose();
				}

				this.name = tmpReport.name;
				this.collectionName = tmpReport.collectionName;
				this.criteriaList = tmpReport.criteriaList;
				return true;
			}
			catch (Exception ex)
			{
				LogService.GetInstance().Error(ex);
				return false;
			}
		}

		public override object ResultObject
		{
			get
			{
				return result;
			}
		}

		/// <summary>
		/// Needs a prior Generate, otherwise it returns false. The header row comes from the cached
		/// columns, and every cell, header or data, ends with a comma, so each line has a trailing
		/// comma. Per row, eight fixed fields are written unquoted, followed by each additional
		/// property in quotes, with "Not Found" for a null value.
		/// </summary>
		public override bool Export(string sFilePath)
		{
			try
			{
				if (this.result == null)
				{
					return false;
				}
				using (StreamWriter sw = new StreamWriter(sFilePath))
				{
				foreach (GridViewColumn column in this.columnsCacheDictionary.Keys)
				{
					if (column.Header.GetType() == typeof(String))
					{
						sw.Write(column.Header);
					}
					else
					{
						// A header that is not a string is taken to be a GridViewColumnHeader; its
						// TextBlock text, or otherwise its content, becomes the caption.
						GridViewColumnHeader header = (column.Header as GridViewColumnHeader);
						if (header.Content.GetType() == typeof(TextBlock))
						{
							sw.Write(((TextBlock)header.Content).Text);
						}
						else
						{
							sw.Write(header.Content);
						}
					}
					sw.Write(",");
				}
				sw.WriteLine();

				foreach (DeviceInformation info in this.result.DeviceInfoList)
				{
					sw.Write(String.Format("{0},{1},{2},{3},{4},{5},{6},{7},", info.DeviceId, info.DeviceName, info.Model, info.Processor, info.SerialNumber, info.OSName, info.OSVersion, info.PhysicalMemorySize));
					foreach (var kv in info.AdditionalProperties)
					{
						string propertyValue = "\"Not Found\"";

						if (kv.Value.Value != null)
						{
							propertyValue = String.Format("\"{0}\"", kv.Value.Value);
						}
						sw.Write(propertyValue);
						sw.Write(",");
					}
					sw.WriteLine();
				}

				sw.Flush();
				sw.Dispose();
				}
				return true;
			}
			catch (Exception ex)
			{
				LogService.GetInstance().Error(ex);
				return false;
			}
		}

		public List<IReportConditionStatement> CriteriaList
		{
			get
			{
				// Returns a new list that holds the same statement instances.
				List<IReportConditionStatement> result = new List<IReportConditionStatement>();
				foreach (var item in this.criteriaList)
				{
					result.Add(item);
				}
				return result;
			}
			set
			{
				// Refills the existing list instead of replacing it; items that are not
				// HardwareInventoryConditionStatement are added as null. The stale result is
				// dropped afterwards.
				if (this.criteriaList != null)
				{
					this.criteriaList.Clear();
				}
				foreach (var item in value)
				{
					HardwareInventoryConditionStatement stm = item as HardwareInventoryConditionStatement;
					this.criteriaList.Add(stm);
				}
				ClearResult();
			}
		}

		/// <summary>
		/// Gives a readable summary, e.g. "Disk.Size Equal 10" followed on the next line by "And
		/// Disk.Model Contain X"; every criterion needs a non-null Field.
		/// </summary>
		public override string QueryString
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if (criteriaList.Count == 0) return "";
				HardwareInventoryConditionStatement st = criteriaList[0];
				sb.Append(String.Format("{0}.{1} {2} {3}", st.ClassName, st.Field.Name, st.Condition, st.Text));
				for (int i = 1; i < criteriaList.Count; i++)
				{
					st = criteriaList[i];
					sb.AppendLine();
					sb.Append(String.Format("{0} {1}.{2} {3} {4}", st.LogicalOperator, st.ClassName, st.Field.Name, st.Condition, st.Text));
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// An empty criteria list counts as valid. Each criterion needs a class, a field and a
		/// field name; an exception is logged as a warning and makes the report invalid.
		/// </summary>
		public override bool IsValid
		{
			get
			{
				try
				{
					foreach (var item in criteriaList)
					{
						if (String.IsNullOrEmpty(item.ClassName)) return false;
						if (item.Field == null) return false;
						if (String.IsNullOrEmpty(item.Field.Name)) return false;
					}
					return true;
				}
				catch (Exception ex)
				{
					LogService.GetInstance().Warn(ex);
					return false;
				}
			}
		}

		public void ResetName()
		{
			this.name = null;
		}

		/// <summary>
		/// Lists are cleared in place, so a result previously taken from ResultObject also becomes
		/// empty.
		/// </summary>
		private void ClearResult()
		{
			if (result != null)
			{
				result.AdditionalColumnVisibilityMap?.Clear();
				result.DeviceInfoList?.Clear();
				result = null;
			}
		}
	}

	internal sealed class ReportSerializationBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// A type name that cannot be resolved gives null and is rejected the same way as a
			// type that is not allowed.
			Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Unexpected type in report file: " + typeName);
			}
			return type;
		}

		/// <summary>
		/// Arrays are checked by element type; a generic type passes only as List&lt;T&gt; with
		/// allowed arguments, so Dictionary&lt;string,bool&gt; is rejected. Primitives, string and
		/// DateTime pass, as do types from the assemblies of the report and enum types listed.
		/// </summary>
		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				return IsAllowed(type.GetElementType());
			}
			if (type.IsGenericType)
			{
				if (type.GetGenericTypeDefinition() != typeof(List<>)) return false;
				foreach (Type argument in type.GetGenericArguments())
				{
					if (!IsAllowed(argument)) return false;
				}
				return true;
			}
			if (type.IsPrimitive || type == typeof(string) || type == typeof(DateTime))
			{
				return true;
			}
			Assembly assembly = type.Assembly;
			return assembly == typeof(HardwareInventoryReport).Assembly
				|| assembly == typeof(ConditionSelectionGroup).Assembly
				|| assembly == typeof(LogicalOperator).Assembly
				|| assembly == typeof(HardwareInventoryCondition).Assembly
				|| assembly == typeof(HardwareInventoryPropertyDataType).Assembly;
		}
	}
	#endregion hwi-report

	#region hwi-definitions

	[Serializable()]
	public class HardwareInventoryProperty
	{
		/// <summary>
		/// Value is runtime data only; a saved report keeps just Name and DataType.
		/// </summary>
		[NonSerialized()] public string Value;

		public HardwareInventoryProperty(string name, HardwareInventoryPropertyDataType dataType)
		{
			this.Name = name;
			this.DataType = dataType;
		}

		public HardwareInventoryProperty(HardwareInventoryProperty property)
		{
			this.Name = property.Name;
			this.DataType = property.DataType;
			// The copy constructor also carries over the non-serialized Value.
			this.Value = property.Value;
		}

		public string Name { get; private set; }

		public HardwareInventoryPropertyDataType DataType { get; private set; }

		public override string ToString()
		{
			// Generate depends on this when it builds its "Class.Property" keys from the Field.
			return Name;
		}
	}

	public class HardwareInventoryClass
	{
		public HardwareInventoryClass(string id, string name, List<HardwareInventoryProperty> properties)
		{
			this.Id = id;
			this.Name = name;
			this.Properties = properties;
		}

		public string Id { get; private set; }

		public string Name { get; private set; }

		public List<HardwareInventoryProperty> Properties { get; private set; }
	}
	#endregion hwi-definitions
}
