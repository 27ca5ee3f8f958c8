/*
 * Merges one quantitation method into another by target compound name and writes the result back
 * into the method passed to MergeMethodData. The constructor moves every compound, with its
 * qualifiers and calibration levels, out of the caller's method into a private editing context.
 * MergeMethodData then merges incoming compounds into that private copy, accepts the changes and
 * copies the result back into the incoming method. All row copies go through AddCompoundRow,
 * AddQualifierRow and AddCalibrationRow, which give each new row a fresh ID in its destination.
 * Dispose ends editing on the private context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
  /// <summary>
  /// Provides methods to merge another method into this one.
  /// </summary>
  internal class MethodMerge : IDisposable
  {
    /// <summary>
    /// Private context whose MethodDataSet holds the working merged method; it is separate from the
    /// caller's context.
    /// </summary>
    private AppCommandContext m_context;

    /// <summary>
    /// Prepares to merge.
    /// </summary>
    /// <param name="context"></param>
    internal MethodMerge(AppCommandContext context)
    {
      // The caller must already be editing a method, otherwise there is nothing to move.
      if (context.MethodDataSet == null)
      {
        throw new ApplicationCommandException(ExceptionMessages.ErrMsg_SetupNotStarted);
      }

      // Copies only the number format; the method data is moved into this context below.
      m_context = new AppCommandContext();
      m_context.NumberFormat = context.NumberFormat;
      // Method reads m_context.MethodDataSet, so editing starts here, before MoveMethodData fills
      // it.
      m_context.StartMethodEditing(true);
      MoveMethodData(context.MethodDataSet);
    }

    #region IDisposable Members

    /// <summary>
    /// Ends method editing and releases resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Supports dispose design patten.
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Ends editing on the private context only; the caller's context is left alone.
        m_context.EndMethodEditing(true);
      }
    }

    #endregion

    /// <summary>
    /// Merged method data.
    /// </summary>
    internal MethodDataSet Method
    {
      get { return m_context.MethodDataSet; }
    }

    /// <summary>
    /// Move all method data from source to destination.
    /// </summary>
    /// <param name="sourceMethod"></param>
    private void MoveMethodData(MethodDataSet sourceMethod)
    {
      // The source's flags are saved so the finally block can put them back after the move.
      bool savedEnforceConstraints = sourceMethod.EnforceConstraints;
      bool savedColumnEventsDisabled = sourceMethod.ColumnEventsDisabled;
      try
      {
        Method.BeginChange();
        Method.EnforceConstraints = false;
        Method.ColumnEventsDisabled = true;
        sourceMethod.BeginChange();
        sourceMethod.EnforceConstraints = false;
        sourceMethod.ColumnEventsDisabled = true;

        // Select() returns an array snapshot, so rows can be removed from the source table while
        // this list is walked.
        List<QuantitationDataSet.TargetCompoundRow> rows = new List<QuantitationDataSet.TargetCompoundRow>((QuantitationDataSet.TargetCompoundRow[])sourceMethod.TargetCompound.Select());
        foreach (QuantitationDataSet.TargetCompoundRow row in rows)
        {
          // The copy goes in first so the row's qualifier and calibration children can still be
          // read before RemoveCompound deletes them.
          AddCompound(Method, row);
          RemoveCompound(sourceMethod, row);
        }
      }
      finally
      {
        // Changes are accepted on both sets so the moved rows count as unchanged and the removed
        // ones are gone for good.
        Method.AcceptChanges();
        Method.EndChange();
        sourceMethod.AcceptChanges();
        sourceMethod.EndChange();
        sourceMethod.EnforceConstraints = savedEnforceConstraints;
        sourceMethod.ColumnEventsDisabled = savedColumnEventsDisabled;
      }
    }

    /// <summary>
    /// Main method to merge table contents.
    /// </summary>
    /// <param name="method"></param>
    internal void MergeMethodData(MethodDataSet method)
    {
      // Keys come from compounds already in the merged method; incoming compounds are looked up
      // against them by name.
      Dictionary<string, QuantitationDataSet.TargetCompoundRow> compoundTable = MakeCompoundTableByName(Method);

      try
      {
        Method.BeginChange();
        Method.EnforceConstraints = false;

        // Each incoming compound is merged, added or, when its name is null, skipped.
        foreach (QuantitationDataSet.TargetCompoundRow newRow in method.TargetCompound.Rows)
        {
          string name = newRow.GetCompoundName();
          if (name != null)
          {
            QuantitationDataSet.TargetCompoundRow row;
            if (compoundTable.TryGetValue(name, out row))
            {
              MergeCompound(Method, row, newRow);
              // Removing the name means a second incoming compound with the same name is added as
              // a new compound instead of being merged into the same row twice.
              compoundTable.Remove(name);
            }
            else
            {
              AddCompound(Method, newRow);
            }
          }
        }
      }
      finally
      {
        // Constraints are turned back on even after a failure, and any rows that break them cause
        // an error at this point.
        Method.EnforceConstraints = true;
        Method.EndChange();
      }

      Method.AcceptChanges();

      // The caller's method ends up with the merged data, replacing what it held.
      CopyMergedMethodTo(method);
    }

    /// <summary>
    /// Maps compounds by name.
    /// </summary>
    /// <param name="method"></param>
    /// <returns></returns>
    private static Dictionary<string, QuantitationDataSet.TargetCompoundRow> MakeCompoundTableByName(MethodDataSet method)
    {
      Dictionary<string, QuantitationDataSet.TargetCompoundRow> compoundTable = new Dictionary<string, QuantitationDataSet.TargetCompoundRow>();

      foreach (QuantitationDataSet.TargetCompoundRow row in method.TargetCompound.Rows)
      {
        string name = row.GetCompoundName();
        // When several compounds share a name, only the first one found is kept for matching.
        if ((name != null) && !compoundTable.ContainsKey(name))
        {
          compoundTable.Add(name, row);
        }
      }

      return compoundTable;
    }

    /// <summary>
    /// Adds a compound when none of the same name exists.
    /// </summary>
    /// <param name="method"></param>
    /// <param name="compoundRow"></param>
    private static void AddCompound(MethodDataSet method, QuantitationDataSet.TargetCompoundRow compoundRow)
    {
      // The compound row is added first because its new CompoundID is what links the copied
      // qualifier and calibration rows to it.
      QuantitationDataSet.TargetCompoundRow newCompoundRow = AddCompoundRow(method, compoundRow);

      foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in compoundRow.GetTargetQualifierRows())
      {
        AddQualifierRow(method, newCompoundRow, qualifierRow);
      }

      foreach (QuantitationDataSet.CalibrationRow calRow in compoundRow.GetCalibrationRows())
      {
        AddCalibrationRow(method, newCompoundRow, calRow);
      }
    }

    /// <summary>
    /// Adds a new compound named row.
    /// </summary>
    /// <param name="method"></param>
    /// <param name="compoundRow"></param>
    /// <returns></returns>
    private static QuantitationDataSet.TargetCompoundRow AddCompoundRow(MethodDataSet method, QuantitationDataSet.TargetCompoundRow compoundRow)
    {
      QuantitationDataSet.TargetCompoundRow newRow = method.TargetCompound.NewTargetCompoundRow();
      // The ID is taken before the row is added, and it replaces whatever CompoundID the column
      // copy brings in.
      short newCompoundID = method.FindUnusedCompoundID(MethodSetupSession.BatchID, MethodSetupSession.SampleID);

      foreach (DataColumn column in method.TargetCompound.Columns)
      {
        // Columns are copied by name from the destination table's schema, so the source row must
        // have every one of those columns.
        newRow[column.ColumnName] = compoundRow[column.ColumnName];
      }
      newRow.CompoundID = newCompoundID;
      method.TargetCompound.AddTargetCompoundRow(newRow);

      return newRow;
    }

    /// <summary>
    /// Adds a new qualifier named row.
    /// </summary>
    /// <param name="method"></param>
    /// <param name="compoundRow"></param>
    /// <param name="qualifierRow"></param>
    private static void AddQualifierRow(MethodDataSet method, QuantitationDataSet.TargetCompoundRow compoundRow, QuantitationDataSet.TargetQualifierRow qualifierRow)
    {
      QuantitationDataSet.TargetQualifierRow newRow = method.TargetQualifier.NewTargetQualifierRow();
      // Qualifier IDs are looked up per compound, so they only need to be unique within the parent
      // compound.
      short newQualifierID = method.FindUnusedQualifierID(compoundRow);

      foreach (DataColumn column in method.TargetQualifier.Columns)
      {
        newRow[column.ColumnName] = qualifierRow[column.ColumnName];
      }
      // Linking to the destination compound's ID attaches the qualifier to the new parent and not
      // to the ID it had in the source.
      newRow.CompoundID = compoundRow.CompoundID;
      newRow.QualifierID = newQualifierID;
      method.TargetQualifier.AddTargetQualifierRow(newRow);
    }

    /// <summary>
    /// Adds a new calibration named row.
    /// </summary>
    /// <param name="method"></param>
    /// <param name="compoundRow"></param>
    /// <param name="calRow"></param>
    private static void AddCalibrationRow(MethodDataSet method, QuantitationDataSet.TargetCompoundRow compoundRow, QuantitationDataSet.CalibrationRow calRow)
    {
      QuantitationDataSet.CalibrationRow newRow = method.Calibration.NewCalibrationRow();
      // The level ID is a new unused one for this compound, so copied levels do not take their old
      // numbers.
      short newLevelID = method.FindUnusedCalibrationLevelID(compoundRow);

      foreach (DataColumn column in method.Calibration.Columns)
      {
        newRow[column.ColumnName] = calRow[column.ColumnName];
      }

      newRow.CompoundID = compoundRow.CompoundID;
      newRow.LevelID = newLevelID;
      method.Calibration.AddCalibrationRow(newRow);
    }

    /// <summary>
    /// Based on information in the new row, the method will replace or add to the existing compound.
    /// </summary>
    /// <param name="method"></param>
    /// <param name="row"></param>
    /// <param name="newRow"></param>
    internal static void MergeCompound(MethodDataSet method, QuantitationDataSet.TargetCompoundRow row, QuantitationDataSet.TargetCompoundRow newRow)
    {
      // If either row has library match score attribute, the compound properties and qualifiers may be replaced.
      if (row.IsLibraryMatchScoreNull() && newRow.IsLibraryMatchScoreNull())
      {
        // Qualifiers with blank m/z values are skipped.
        foreach (QuantitationDataSet.TargetQualifierRow newQualifierRow in newRow.GetTargetQualifierRows())
        {
          if (!newQualifierRow.IsMZNull() && !newQualifierRow.IsSelectedMZNull())
          {
            MergeQualifierRow(method, row, newQualifierRow);
          }
        }
      }
      else
      {
        // When only one of the two rows has a score, the existing compound is left unchanged.
        if (!row.IsLibraryMatchScoreNull() && !newRow.IsLibraryMatchScoreNull())
        {
          // Only a strictly higher score replaces the compound; for example, a score of 85 against
          // an existing 80 replaces it, and 80 against 80 keeps the existing one.
          if (newRow.LibraryMatchScore > row.LibraryMatchScore)
          {
            ReplaceCompoundKeepCalibration(method, row, newRow);
          }
        }
      }
    }

    /// <summary>
    /// When a compound row (old or new) exists, a new qualifier row is added if mz not blank.
    /// </summary>
    /// <param name="method"></param>
    /// <param name="compoundRow"></param>
    /// <param name="newRow"></param>
    internal static void MergeQualifierRow(MethodDataSet method, QuantitationDataSet.TargetCompoundRow compoundRow, QuantitationDataSet.TargetQualifierRow newRow)
    {
      QuantitationDataSet.TargetQualifierRow[] qualifierRows = compoundRow.GetTargetQualifierRows();

      // A compound with no qualifiers simply gets the new one.
      if (qualifierRows.Length == 0)
      {
        AddQualifierRow(method, compoundRow, newRow);
      }
      else
      {
        foreach (QuantitationDataSet.TargetQualifierRow row in qualifierRows)
        {
          bool replace = false;
          // Existing qualifiers are checked in order, and the first one of the same ion (or with a
          // blank one) ends the method.
          if (!row.IsMZNull() && !row.IsSelectedMZNull())
          {
            // A different m/z or selected m/z is another ion: a later qualifier may have the same.
            if ((newRow.MZ != row.MZ) || (newRow.SelectedMZ != row.SelectedMZ))
            {
              continue;
            }
            else
            {
              // For the same ion, a missing existing relative response is always replaced, a
              // missing new response never replaces a known one, and otherwise the larger response
              // wins.
              if (row.IsRelativeResponseNull())
              {
                replace = true;
              }
              else if (!newRow.IsRelativeResponseNull())
              {
                replace = (newRow.RelativeResponse > row.RelativeResponse);
              }
            }
          }
          else
          {
            // An existing qualifier with a blank m/z or selected m/z is always replaced.
            replace = true;
          }

          if (replace)
          {
            // A replacement is a remove followed by an add, so the new qualifier gets a fresh
            // QualifierID.
            method.TargetQualifier.RemoveTargetQualifierRow(row);
            AddQualifierRow(method, compoundRow, newRow);
          }
          return;
        }

        // No existing qualifier has the ion, so it is added beside them.
        AddQualifierRow(method, compoundRow, newRow);
      }
    }

    /// <summary>
    /// Use new row compound data, adds new qualifier and keeps existing calibration rows.
    /// </summary>
    /// <param name="method"></param>
    /// <param name="row"></param>
    /// <param name="newRow"></param>
    internal static void ReplaceCompoundKeepCalibration(MethodDataSet method, QuantitationDataSet.TargetCompoundRow row, QuantitationDataSet.TargetCompoundRow newRow)
    {
      // The replacement gets a new CompoundID, and its properties come from the new row.
      QuantitationDataSet.TargetCompoundRow newCompoundRow = AddCompoundRow(method, newRow);

      // Calibration levels are read from the old row before it is removed, because
      // GetCalibrationRows goes through that row.
      foreach (QuantitationDataSet.CalibrationRow calRow in row.GetCalibrationRows())
      {
        AddCalibrationRow(method, newCompoundRow, calRow);
      }

      // Qualifiers come only from the new row; those of the old compound are not copied.
      foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in newRow.GetTargetQualifierRows())
      {
        AddQualifierRow(method, newCompoundRow, qualifierRow);
      }

      method.TargetCompound.RemoveTargetCompoundRow(row);
    }

    /// <summary>
    /// Removes a matched compound (in source table).
    /// </summary>
    /// <param name="method"></param>
    /// <param name="compoundRow"></param>
    private static void RemoveCompound(MethodDataSet method, QuantitationDataSet.TargetCompoundRow compoundRow)
    {
      // Child rows are removed before their compound row.
      foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in compoundRow.GetTargetQualifierRows())
      {
        method.TargetQualifier.RemoveTargetQualifierRow(qualifierRow);
      }

      foreach (QuantitationDataSet.CalibrationRow calRow in compoundRow.GetCalibrationRows())
      {
        method.Calibration.RemoveCalibrationRow(calRow);
      }

      method.TargetCompound.RemoveTargetCompoundRow(compoundRow);
    }

    /// <summary>
    /// Copies tables to desitnation method.
    /// </summary>
    /// <param name="method"></param>
    private void CopyMergedMethodTo(MethodDataSet method)
    {
      try
      {
        method.BeginChange();
        method.EnforceConstraints = false;
        method.ColumnEventsDisabled = true;

        // Child tables are cleared before TargetCompound so no qualifier or calibration row is
        // left pointing at a cleared compound.
        method.Calibration.Clear();
        method.TargetQualifier.Clear();
        method.TargetCompound.Clear();

        // Rows are rebuilt through AddCompound, so compound, qualifier and level IDs are given out
        // again in the caller's method.
        foreach (QuantitationDataSet.TargetCompoundRow row in Method.TargetCompound.Rows)
        {
          AddCompound(method, row);
        }
      }
      finally
      {
        // Unlike MoveMethodData, this always leaves constraints on and column events enabled,
        // whatever their state was before.
        method.AcceptChanges();
        method.EnforceConstraints = true;
        method.ColumnEventsDisabled = false;
        method.EndChange();
      }
    }
  }
}
