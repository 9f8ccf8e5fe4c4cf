/*
 * Keeps settings that live in their own table of the settings database. A subclass supplies the
 * column list in tableStructure and the row logic in WriteInternal, ReadInternal and
 * DeleteInternal. Write, Read and Delete each open a settings DBManager, call the matching hook
 * and dispose the manager. Write first makes sure the table and its generator exist, then runs
 * WriteInternal in a transaction that commits only when the hook returns true. Failures in these
 * three calls are rethrown, wrapped in a message that names the concrete type.
 */
using System;
using DBManager;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;
using System.Resources;

namespace Peldatro.Intercom.Settings
{
	public abstract class BaseCustomSettings : BaseSettings
	{
		#region Fields
		/// <summary>
		/// Column definitions placed between the parentheses of CREATE TABLE. A subclass must
		/// assign it before CreateTable, Write or Read runs.
		/// </summary>
		protected string tableStructure;
		protected string generatorName;
		/// <summary>
		/// Set once CheckTableStructure has run, so each instance checks the table layout at most
		/// once, whether that check comes from CreateTable or from Read.
		/// </summary>
		protected bool tableStructureChecked = false;
		#endregion

		#region Methods

		protected abstract bool WriteInternal(DBManager.DBManager settingsManager);
		protected abstract void ReadInternal(DBManager.DBManager settingsManager);
		protected abstract void DeleteInternal(DBManager.DBManager settingsManager);

		/// <summary>
		/// Does nothing unless overridden.
		/// </summary>
		public virtual void SetDefault()
		{ }

		/// <summary>
		/// TableName also names the generator, e.g. "ExtraButtons" gives GEN_EXTRABUTTONS. This
		/// runs before a subclass constructor body, so tableStructure is still null here.
		/// </summary>
		public BaseCustomSettings(string table)
		{
			TableName = table;
			generatorName = "GEN_" + table.ToUpper();
		}

		/// <summary>
		/// Uses the caller's open manager and leaves it open, or opens a manager of its own and
		/// disposes it in the finally block.
		/// </summary>
		protected void CreateTable(DBManager.DBManager settingsManager = null)
        {
            bool needToDispose = false;
            if (settingsManager == null)
            {
                settingsManager = ApplicationEnviroment.ApplicationEnviroment.GetSettingsDBManager("");
                needToDispose = true;
            }

            try
            {
            if (!settingsManager.ExistsTable(TableName))
            {
				settingsManager.TransactBegin();

				// The generator and table are created only when the table is missing. The
				// generator is committed only if both statements return 0, and the table is then
				// created in a separate transaction.
				if (settingsManager.QuerryExecuteVoid("CREATE GENERATOR " + generatorName) == 0 && 
					settingsManager.QuerryExecuteVoid("SET GENERATOR " + generatorName + " TO 0") == 0)
				{
					settingsManager.TransactCommit();
				}
				settingsManager.TransactBegin();

				if (settingsManager.QuerryExecuteVoid("create table " + TableName + " (" + tableStructure + ")") == 0)
				{
					settingsManager.TransactCommit();
				}
			}

            if (!tableStructureChecked)
            {
                settingsManager.CheckTableStructure(TableName, tableStructure);
                tableStructureChecked = true;
            }

            }
            finally
            {
            if (needToDispose && settingsManager != null)
            {
                settingsManager.Dispose();
            }
            }
        }

		public override void Write()
		{
			DBManager.DBManager settingsManager = null;

			try
			{
				settingsManager = ApplicationEnviroment.ApplicationEnviroment.GetSettingsDBManager("");
				if (settingsManager == null) return;	// error occured during db open

				// Runs inside the try, so a failure while creating the table is wrapped like any
				// other write failure.
				CreateTable(settingsManager);

				settingsManager.TransactBegin();
				// The hook's return value decides between commit and rollback; an exception skips
				// both and goes to the catch block.
				if (WriteInternal(settingsManager))
					settingsManager.TransactCommit();
				else
					settingsManager.TransactRollBack();
			}
			catch (Exception exc)
			{
				throw new Exception(string.Format(ErrorMessages.WriteSettingsException, this.GetType().Name), exc);
			}
			finally
			{
				if (settingsManager != null)
					settingsManager.Dispose();
			}
		}

		public override void Read()
		{
			DBManager.DBManager settingsManager = null;

			try
			{
				settingsManager = ApplicationEnviroment.ApplicationEnviroment.GetSettingsDBManager("");
				if (settingsManager == null) return;	// error occured during db open

				// Read does not create the table; it only verifies the structure, once per
				// instance, before handing the manager to the subclass.
				if (!tableStructureChecked)
				{
					settingsManager.CheckTableStructure(TableName, tableStructure);
					tableStructureChecked = true;
				}
				ReadInternal(settingsManager);
			}
			catch (Exception exc)
			{
				throw new Exception(string.Format(ErrorMessages.ReadSettingsException, this.GetType().Name), exc);
			}
			finally
			{
				if (settingsManager != null)
					settingsManager.Dispose();
			}
		}

		public void Delete()
		{
			DBManager.DBManager settingsManager = null;

			try
			{
				settingsManager = ApplicationEnviroment.ApplicationEnviroment.GetSettingsDBManager("");
				if (settingsManager == null) return; // error occured during db open

				// No transaction is opened here; DeleteInternal runs against the manager directly.
				DeleteInternal(settingsManager);
			}
			catch (Exception exc)
			{
				throw new Exception(string.Format(ErrorMessages.DeleteSettingsException, this.GetType().Name), exc);
			}
			finally
			{
				if (settingsManager != null)
					settingsManager.Dispose();
			}
		}

		#endregion
	}
}
