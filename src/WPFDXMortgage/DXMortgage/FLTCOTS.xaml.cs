/*
 * Runs an order-tracking screen. An order number typed into txtORDER is queried through
 * FLTCOTSData, the order positions it returns (table VKPOS) fill MasterDg, and selecting a
 * position loads its ABPOS rows into dlgABPOS. SetUp must run first: it takes the Oracle
 * connection and proxy from the parameter dictionary and passes them to m_Data. Window_Loaded must
 * then create the dwUI row that each query sends. Results collect in the shared setUI DataSet,
 * which each query or selection clears and refills by merging.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using INTEX.DataBase.Tools;
using ReflectionStudio.Components.UserControls;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for FLTCOTS.xaml
    /// </summary>
    public partial class FLTCOTS : DocumentBase
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy = null;
        Dictionary<string, object> dicParamater = null;
        public DataSet dsResult = null;

        
        public OracleCommand orlReadCommand = new OracleCommand();
        /// <summary>
        /// Shared result set bound to both grids; tables keep their names (VKPOS, ABPOS) across
        /// merges, so the bindings find them by name.
        /// </summary>
        public DataSet setUI = new DataSet();
        
        private FLTCOTSData m_Data;
        private FLTCOTSData m_DataX;

        public DataSet dsParamaters = null;
        public DataRow dwABPOS = null;
        public DataRow dwVKPOS = null;
        public INTEXDBC INTEXDBC = null;
        /// <summary>
        /// Detached row of tableUI that carries the order number to BuildFLTCOTSData. It is created
        /// in Window_Loaded, so a query before loading hits a null row, and the failure is only
        /// logged.
        /// </summary>
        private DataRow dwUI;
     
        
        private DataTable tableUI;
        private string fromdate = "";
        private string enddate = "";

        public FLTCOTS()
        {
            InitializeComponent();
            base.Name = "Order_Tracking";
        }

        public override void SetUp(System.Collections.Generic.Dictionary<string, object> dicParamater)
        {
            base.SetUp(dicParamater);

            InitializeComponent();

            this.dicParamater = dicParamater;

            // These casts throw if a key is missing or holds another type, so SetUp requires
            // OracleDB, dsParamaters and proxy in the dictionary.
            OracleDB = (OracleConnection)dicParamater["OracleDB"];

            dsParamaters = (DataSet)dicParamater["dsParamaters"];
            proxy = (IntexReptServBLClient)dicParamater["proxy"];

            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

            this.m_Data = new FLTCOTSData();
            this.m_Data.OracleDB = this.OracleDB;
            this.m_Data.proxy = this.proxy;

            this.INTEXDBC = new INTEXDBC(this.OracleDB, proxy);

            // One-column schema whose only job is to shape dwUI with an ORDER field.
            tableUI = new DataTable("UIData");
            tableUI.Columns.Add("ORDER", typeof(string));
        }

        void InitDataBinding()
        {
            
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // NewRow is never added to tableUI; the row is only used as a parameter carrier.
                dwUI = tableUI.NewRow();

                InitDataBinding();

                txtORDER.Focus();
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
          try
            {
            DataSet setLocal = new DataSet();

            //先把数据集清空
            
            setUI.Clear();
            // AcceptChanges after Clear leaves no pending row states, so the following Merge
            // starts from an empty set.
            setUI.AcceptChanges();

                  string strORDER = txtORDER.Text.Trim();
                dwUI["ORDER"] = strORDER;
                
            setLocal = m_Data.BuildFLTCOTSData(dwUI);

            setUI.Merge(setLocal);

            // Binding MasterDg to VKPOS replaces any earlier order's positions on screen.
            this.MasterDg.DataContext = setUI.Tables["VKPOS"];
                
          }
          catch (Exception ex)
           {
               Tracer.Error(ex.StackTrace, ex);
            }
            
        }

        private void MasterDg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Deselection raises this event with no added items, so the ABPOS list then keeps
                // its last contents.
                if (e.AddedItems.Count == 0)
                    return;

                DataRowView drv = e.AddedItems[0] as DataRowView;
                this.dwVKPOS = drv.Row;
                ReloadABPOS(this.dwVKPOS);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void ReloadABPOS(DataRow dwVKPOS)
        {
            //先把数据集清空
            if (setUI.Tables.Contains("ABPOS"))
            {
                // The old rows are cleared first so that the merge does not leave the previous
                // position's ABPOS rows next to the new ones.
                setUI.Tables["ABPOS"].Clear();
                setUI.AcceptChanges();
            }

            DataSet setLocal = new DataSet();

            setLocal = m_Data.GetABPOS(dwVKPOS);

            setUI.Merge(setLocal);
            
            this.dlgABPOS.DataContext = setUI.Tables["ABPOS"];
            
        }

        private void txtORDER_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            // Enter runs the same path as the button; btnQuery_Click never reads its arguments, so
            // nulls are accepted.
            btnQuery_Click(null, null);
        }

}
}
