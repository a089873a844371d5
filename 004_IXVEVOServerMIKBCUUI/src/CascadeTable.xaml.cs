using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXVEVO.Server.MIK.Logger;
using AliasApi = IXVEVO.Manageability.BiosAlias;

namespace IXVEVO.Server.MIK.BCU.UI
{
    // Interaction logic for CascadeTable.xaml
    public partial class CascadeTable : UserControl
    {
        // Setting for which the cascade table will be displayed
        private AliasApi.SettingDefinition cascadeSource;
        public AliasApi.SettingDefinition CascadeSource
        {
            set
            {
                this.cascadeSource = value;
                PopulateListView(cascadeSource);
            }
        }

        // CascadeInfo class defining a row in the cascade table
        private List<CascadeInfo> cascadeList = new List<CascadeInfo>();

        public CascadeTable()
        {
            InitializeComponent();
        }

        private void PopulateListView(AliasApi.SettingDefinition settingDef)
        {
            try
            {
                // Populate a list of cascadeInfo for the list view
                foreach (String cascadeTarget in CascadeHelper.GetCascadeSettingList(settingDef))
                {
                    CascadeInfo cascadeInfo = new CascadeInfo()
                    {
                        Target = CascadeHelper.GetSettingLabelString(cascadeTarget)
                    };
                    // Create list of values for a cascade info only if the source setting has values
                    cascadeInfo.Values = new List<string>();
                    if (settingDef.Values != null)
                    {
                        foreach (AliasApi.SettingValue sourceValue in settingDef.Values)
                        {
                            String targetValue = CascadeHelper.GetCascadeTargetValueForSourceValue(settingDef, cascadeTarget, sourceValue);
                            cascadeInfo.Values.Add(targetValue);
                        }
                    }
                    cascadeList.Add(cascadeInfo);
                }

                // Configure the grid view accordingly
                GridView gridView = new GridView();
                this.cascadeInformationListview.View = gridView;

                // First column visualizes the target of the cascade
                gridView.Columns.Add(new GridViewColumn
                {
                    Header = "Cascade Target",
                    DisplayMemberBinding = new Binding("Target")
                });

                // Configure all the other columns having property name as Values[0] through Values[n-1]
                if (settingDef.Values != null)
                {
                    int index = 0; // This value gets converted and appended to Values to create Values[0] hence the name
                    foreach (AliasApi.SettingValue sourceValue in settingDef.Values)
                    {
                        Binding listBinding = new Binding("Values[" + index.ToString() + "]");
                        String sourceLabel = "";
                        if (sourceValue.Label != null)
                        {
                            sourceLabel = sourceValue.Label;
                        }
                        else
                        {
                            sourceLabel = "Regular Expression";
                        }
                        gridView.Columns.Add(new GridViewColumn
                        {
                            Header = sourceLabel,
                            DisplayMemberBinding = listBinding
                        });
                        index++;
                    }
                }
                else
                {
                    gridView.Columns.Add(new GridViewColumn
                    {
                        Header = "Regular expression"
                    });
                }

                // Set the source for the listview
                this.cascadeInformationListview.ItemsSource = this.cascadeList;
            }
            catch (Exception error)
            {
                IXVEVO.Server.MIK.Logger.LogService.GetInstance().Error("Exception caught while populating the ListView in the CascadeTable.", error);
            }
        }
    }

    //CascadeInfo class defining a row in the cascade table
    class CascadeInfo
    {
        public string Target { get; set; }
        public List<string> Values { get; set; }
    }
}
