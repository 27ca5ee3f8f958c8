using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Define calibration levels for compounds in the setup session.
    /// </summary>
    public class CalibrationSetup : ICalibrationSetup
    {
        /// <summary>
        /// Every public operation goes through this session and brackets its edits with
        /// NotifyLargeDataSetChangeStart/End, so listeners see one bulk change instead of one per
        /// row.
        /// </summary>
        private MethodSetupSession _methodSetup = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal CalibrationSetup(MethodSetupSession methodSetup)
        { _methodSetup = methodSetup; }


        /// <summary>
        /// Creates the calibration levels for the specified compound using the
        /// dilution pattern and highest concentration of the compound.
        /// </summary>
        public void CreateCalibrationLevels(short compoundId)
        {
            try
            {
                // The overload called below opens its own Start/End bracket inside this one, so
                // Start/End calls nest here and must stay paired.
                _methodSetup.NotifyLargeDataSetChangeStart();

                // The level count and name prefix come from the serial dilution configuration, not
                // from the compound row.
                short numberOfLevels = SerialDilutionConfig.NumSerialDilutionLevels;
                string levelNamePrefix = SerialDilutionConfig.LevelNamePrefix;

                CreateCalibrationLevels(compoundId, numberOfLevels, levelNamePrefix);
            }
            finally
            {
                _methodSetup.NotifyLargeDataSetChangeEnd();
            }
        }

        /// <summary>
        /// Update the calibration levels of the compound using
        /// the specified dilution pattern and concentration of the highest level.
        /// </summary>
        public void CreateCalibrationLevels(short compoundId,
                                            short numberOfLevels,
                                            string levelNamePrefix)
        {
            try
            {
                _methodSetup.NotifyLargeDataSetChangeStart();

                QuantitationDataSet.TargetCompoundRow compoundRow =
                                    _methodSetup.FindCompoundById(compoundId);

                // Internal standards are left untouched: their existing calibration rows are
                // neither deleted nor rebuilt.
                if (!compoundRow.ISTDFlag)
                {
                    // Existing rows are removed before the new ones are added, because the new
                    // rows reuse level numbers 0..numberOfLevels-1 in the same CalibrationRowId
                    // space.
                    _methodSetup.MethodDataSet.DeleteAllCalibrationRows(compoundRow);
                    CreateCalibrationLevelsImpl(compoundRow, numberOfLevels, levelNamePrefix);
                }
            }
            catch (ApplicationException ex)
            {
                // ApplicationException from the data set or dilution code is rewrapped, so callers
                // only have to catch ApplicationCommandException.
                throw new ApplicationCommandException(ex.Message, ex);
            }
            finally
            {
                _methodSetup.NotifyLargeDataSetChangeEnd();
            }
        }

        /// <summary>
        /// Create calibration levels for all compounds from Cal samples in the
        /// specified batch.
        /// </summary>
        public void CreateCalibrationLevelsFromCalSamples(BatchDataSet dataSet, short batchId)
        {
            // get calibration levels
            QuantitationDataSet.BatchDataTable batchTable = dataSet.Batch;
            // The filter is built by string concatenation. batchId is a short, so it cannot carry
            // quotes into the expression.
            QuantitationDataSet.BatchRow[] batchRows = (QuantitationDataSet.BatchRow[])
                batchTable.Select("BatchID=" + batchId + " AND SampleType='" + 
                                         SampleType.Calibration.ToString() + "'");

            // sort the levels by concentrations latter, because when samples are not
            // imported in order, the order only follow the the order of rows added into the table

            // use level name as key first to remove duplciates, in case user wants same
            // level name for multiple rows
            Dictionary<double, string> levels = new Dictionary<double, string>();
            // A level name that parses as a number becomes its own sort key. For example, names
            // "10", "2", "5" sort as 2, 5, 10. Any other name gets Count+1, its arrival position
            // among the levels kept so far.
            double levelNum = 1;
            foreach (QuantitationDataSet.BatchRow row in batchRows)
            {
                if (row.IsLevelNameNull()) continue;

                string levelName = row.LevelName;

                // Data analysis assumes that all levels in a batch are ordered.
                // If level name is a number, we use that number, otherwise, use the
                // row order to order the levels.
                try { levelNum = double.Parse(levelName); }
                catch (Exception) { levelNum = levels.Count + 1; }

                // The first row wins for a repeated key. A text name can also collide with a
                // numeric name that has the same value; the later entry is then dropped.
                if (!levels.ContainsKey(levelNum))
                    levels.Add(levelNum, levelName);
            }

            // use concentration to get rid of duplicates, in case different names
            // are used for same concentrations
            Dictionary<double, string> levelConcentrations = new Dictionary<double, string>();
            foreach (QuantitationDataSet.BatchRow row in batchRows)
            {
                if (row.IsLevelNameNull()) continue;

                string levelName = row.LevelName;
                QuantitationDataSet.TargetCompoundRow[] compoundRows = row.GetTargetCompoundRows();
                // A cal sample with no compound rows of its own falls back to every compound in
                // the method, so the level can still pick up an expected concentration.
                if (compoundRows.Length == 0)
                    compoundRows = (QuantitationDataSet.TargetCompoundRow[])
                        _methodSetup.MethodDataSet.TargetCompound.Select();

                if (compoundRows.Length <= 0) continue;

                // use concentration of the 1st non-null concentration row for this level
                foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
                {
                    // Each level name takes the expected concentration of the first compound row
                    // that has one. Later compounds with other amounts for the same level are
                    // ignored.
                    if (!levelConcentrations.ContainsValue(levelName) &&
                        !compoundRow.IsExpectedConcentrationNull())
                    {
                        levelNum = compoundRow.ExpectedConcentration;
                        // Two level names with the same concentration collapse to one entry. The
                        // resulting count mismatch then makes the code fall back to the name-keyed
                        // map below.
                        if (!levelConcentrations.ContainsKey(levelNum))
                            levelConcentrations.Add(levelNum, levelName);
                    }
                }
            }
            // if can't find different concentrations from compounds
            // then use just level names from BatchTable
            if (levelConcentrations.Count != levels.Count)
                levelConcentrations = levels;

            // The sorted keys are concentrations when the concentration map is used, and
            // name-derived numbers when the fallback is used. Either way, they are stored as the
            // level amount.
            List<double> sortedLevels = new List<double>(levelConcentrations.Keys);
            sortedLevels.Sort();


            // create levels for the compounds
            try
            {
                _methodSetup.NotifyLargeDataSetChangeStart();

                // Calibration rows are deleted for every compound before the ISTD check, so
                // internal standards end up with no levels at all.
                foreach (QuantitationDataSet.TargetCompoundRow compoundRow in _methodSetup.MethodDataSet.TargetCompound.Select())
                {
                    // remove all existing calibration rows of this compound
                    _methodSetup.MethodDataSet.DeleteAllCalibrationRows(compoundRow);

                    // skip the internal standards
                    if (compoundRow.IsISTDFlagNull() || compoundRow.ISTDFlag)
                        continue;

                    // add a level num for each name
                    short levelRowNum = 0;
                    // Level row numbers follow ascending key order starting at 0, whatever order
                    // the samples were imported in.
                    foreach (double levelCon in sortedLevels)
                    {
                        string levelName = levelConcentrations[levelCon];

                        CalibrationRowId calibrationRowId = new CalibrationRowId(
                            compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID, levelRowNum);

                        _methodSetup.MethodDataSet.AddCalibrationLevel(calibrationRowId,
                            CalibrationType.Amount, levelName, levelCon);

                        levelRowNum++;
                    }
                }
            }
            finally
            {
                _methodSetup.NotifyLargeDataSetChangeEnd();
            }

        }

        /// <summary>
        /// Read calibration levels from the specified CSV file, check the  
        /// compound name and calibration level, only accept calibration levels 
        /// from defined compound(s).
        /// 
        /// All calibration levels for each compounds will be removed.
        /// </summary>
        /// <param name="filePath">
        /// The content of this input file must be a text that can be loaded into Excel.
        /// The expected format is 3 leading columns, the first one holding the
        /// compound name, followed by floating point numbers representing
        /// calibration levels concentrations.
        /// </param>
        /// <exception cref="ApplicationCommandException">
        /// If fails to read the file, or contents of the file are invalid.
        /// </exception>
        public void ReadCalibrationLevelsFromFile(string filePath)
        {
            // The file check happens before NotifyLargeDataSetChangeStart, so a missing file
            // raises its own message and never opens a change bracket.
            if (!File.Exists(filePath))
            {
                CultureInfo currCulture = CultureInfo.CurrentUICulture;
                string msg = String.Format(currCulture, ExceptionMessages.ErrMsg_CalLevelFileNotFound,
                                           filePath);
                throw new ApplicationCommandException(msg);
            }

            try
            {
                _methodSetup.NotifyLargeDataSetChangeStart();

                // read the file
                using (StreamReader reader = new StreamReader(filePath))
                    ReadCalibrationLevelsInCSVFormat(reader.ReadToEnd());
            }
            catch (Exception ex)
            {
                CultureInfo currCulture = CultureInfo.CurrentUICulture;
                string msg = String.Format(currCulture, 
                    ExceptionMessages.ErrMsg_FailedToReadCalLevels, filePath);
                throw new ApplicationCommandException(msg, ex);
            }
            finally
            {
                _methodSetup.NotifyLargeDataSetChangeEnd();
            }
        }

        /// <summary>
        /// Copy all calibration levels from one compound to all other compounds.
        /// </summary>
        /// <param name="compoundId">The compounds whose curve to copy.</param>
        public void ApplyLevelsToAllCompounds(short compoundId)
        {
            try
            {
                _methodSetup.NotifyLargeDataSetChangeStart();

                QuantitationDataSet.TargetCompoundRow compoundRow =
                    _methodSetup.FindCompoundById(compoundId);

                // The batch and sample ID pair (-1, -1) selects the method-level batch whose
                // compounds make up the method. A null from this lookup is not guarded.
                QuantitationDataSet.BatchRow batchRow =
                    _methodSetup.MethodDataSet.Batch.
                        FindByBatchIDSampleID(MethodSetupSession.BatchID, MethodSetupSession.SampleID);
                QuantitationDataSet.TargetCompoundRow[] compoundRows =
                    batchRow.GetTargetCompoundRows();

                foreach (QuantitationDataSet.TargetCompoundRow targetCompoundRow in compoundRows)
                {
                    // Rows are compared by reference so the source compound is not copied onto
                    // itself. Internal standards are never overwritten.
                    if (!Object.ReferenceEquals(compoundRow, targetCompoundRow) &&
                         !targetCompoundRow.ISTDFlag)
                        _methodSetup.MethodDataSet.CopyCalibrationLevels(compoundRow, targetCompoundRow);
                }
            }
            finally
            {
                _methodSetup.NotifyLargeDataSetChangeEnd();
            }

        }

        /// <summary>
        /// Copy calibration levels from one compound to another.
        /// </summary>
        /// <param name="fromCompoundId">The quantified compounds' ID.</param>
        /// <param name="toCompoundId">The ID of the target compound whose calibration levels will be copied from the quantified compound.</param>
        public void CopyCalibrationLevels(short fromCompoundId, short toCompoundId)
        {
            try
            {
                _methodSetup.NotifyLargeDataSetChangeStart();

                QuantitationDataSet.TargetCompoundRow fromCompoundRow =
                    _methodSetup.FindCompoundById(fromCompoundId);

                QuantitationDataSet.TargetCompoundRow toCompoundRow =
                    _methodSetup.FindCompoundById(toCompoundId);

                // Unlike ApplyLevelsToAllCompounds, this method quietly does nothing when either
                // ID is not found.
                if (fromCompoundRow != null && toCompoundRow != null &&
                    !(fromCompoundRow == toCompoundRow) && !toCompoundRow.ISTDFlag)
                    _methodSetup.MethodDataSet.CopyCalibrationLevels(
                        fromCompoundRow, toCompoundRow);
            }
            finally
            {
                _methodSetup.NotifyLargeDataSetChangeEnd();
            }
        }

        /// <summary>
        /// Verify the correctness of the specified dilution pattern.
        /// </summary>
        /// <returns>
        /// A description of the problem, or <c>null</c> if the pattern is valid.
        /// </returns>
        public string ValidateDilutionPattern(string dilutionPattern)
        {
            return SerialDilution.ValidateDilutionPattern(dilutionPattern);
        }

        public string[] GetPredefinedDilutionPatterns()
        {
            // split default patterns by space
            string dilutions = SerialDilutionConfig.PredefinedDilutionPatterns;
            // Split() with no arguments splits on any whitespace and keeps empty entries. Those
            // entries, and any invalid pattern, are dropped by the validation filter.
            string[] dilutionArray = dilutions.Split();

            // if the dilution is valid, then add it
            List<string> validPatterns = new List<string>();
            foreach (string dilutionPattern in dilutionArray)
            {
                if (ValidateDilutionPattern(dilutionPattern) == null)
                    validPatterns.Add(dilutionPattern);
            }

            // return validated dilution array
            return validPatterns.ToArray();
        }


        /// <returns>
        /// Error messages describesing problems found during
        /// validation. If 
        /// <c>null</c>, validation succeeds.
        /// </returns>
        public string ValidateSetup()
        {
            QuantitationDataSet.BatchRow globalBatch =
                _methodSetup.MethodDataSet.Batch.
                FindByBatchIDSampleID(MethodSetupSession.BatchID, MethodSetupSession.SampleID);
            QuantitationDataSet.TargetCompoundRow[] compoundRows =
                globalBatch.GetTargetCompoundRows();

            if (compoundRows.Length == 0)
                return Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties.Resources.Msg_NoCompoundsFound;

            // Validate the calibration setting for each compound in the com_list.
            // All must have the same number of calibration levels and their
            // level names must match.
            string firstCompoundName = null;
            int numLevels = 0;
            string[] levelNames = null;
            for (int i = 0; i < compoundRows.Length; i++)
            {
                // Internal standards are excluded from the consistency check. The first non-ISTD
                // compound becomes the reference for level count and level names.
                if (compoundRows[i].ISTDFlag) continue;

                QuantitationDataSet.CalibrationRow[] calRows =
                    compoundRows[i].GetCalibrationRows();

                if (firstCompoundName == null)
                {
                    firstCompoundName = compoundRows[i].CompoundName;
                    numLevels = calRows.Length;
                    levelNames = new string[numLevels];
                    for (int j = 0; j < calRows.Length; j++)
                        levelNames[j] = calRows[j].LevelName;
                    continue;
                }

                if (numLevels != calRows.Length)
                {
                    CultureInfo currCulture = CultureInfo.CurrentUICulture;
                    string msg = String.Format(currCulture, 
                        Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties.Resources.Msg_LevelCountInvalid, 
                        firstCompoundName, compoundRows[i].CompoundName);
                    return msg;
                }

                // Level names are compared by position, in the order GetCalibrationRows returns
                // them, so the same names in a different order still fail.
                for (int j = 0; j < calRows.Length; j++)
                {
                    if (levelNames[j] != calRows[j].LevelName)
                    {
                        CultureInfo currCulture = CultureInfo.CurrentUICulture;
                        string msg = String.Format(currCulture, 
                            Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties.Resources.Msg_LevelNameInvalid, firstCompoundName,
                            compoundRows[i].CompoundName, levelNames[j]);
                        return msg;
                    }
                }
            }

            return null;
        }

        #region Implementation private methods


        /// <summary>
        /// Create calibration levels by serial dilution
        /// </summary>
        private void CreateCalibrationLevelsImpl(
            QuantitationDataSet.TargetCompoundRow compoundRow,
            short numberOfLevels,
            string levelNamePrefix)
        {
            SerialDilution serialDilution =
                    new SerialDilution(compoundRow.DilutionPattern);
            double dilutionHighest = compoundRow.DilutionHighestConcentration;

            double[] concentrations = serialDilution.GetConcentrationLevels(
                    dilutionHighest, numberOfLevels);

            MethodDataSet methodDataSet = _methodSetup.MethodDataSet;

            //add existing levels into the collection
            bool useConcentrationAsLevelName = 
                SerialDilutionConfig.LevelNameFormat.StartsWith("G");
            // The configured format is inserted as the format spec of the second placeholder. For
            // example, "D4" with prefix "L" and i=0 gives "L0001". A "G..." format prints the
            // concentration instead of the level index.
            string levelNameFormat = "{0}{1:" + 
                SerialDilutionConfig.LevelNameFormat + "}";
            for (short i = 0; i < numberOfLevels; i++)
            {
                // Make name the level prefix + num "0001" etc
                string levelName = null;
                try
                {
                    if (!useConcentrationAsLevelName)
                    {
                        levelName = String.Format(CultureInfo.InvariantCulture, 
                            levelNameFormat, levelNamePrefix, i + 1);
                    }
                    else
                    {
                        levelName = String.Format(CultureInfo.InvariantCulture,
                            levelNameFormat, levelNamePrefix, concentrations[i]);
                    }
                }
                catch (Exception)
                {
                    // A malformed configured format throws FormatException. The level is then
                    // named prefix plus the zero-based index, which differs from the one-based
                    // numbering above.
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "Invalid calibration level name format: {0}", levelNameFormat));
                    // This fallback reads the configured prefix, not the levelNamePrefix argument.
                    levelName = SerialDilutionConfig.LevelNamePrefix + i;
                }

                CalibrationRowId calibrationRowId = new CalibrationRowId(
                    compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID, i);

                methodDataSet.AddCalibrationLevel(calibrationRowId,
                    CalibrationType.Amount, levelName, concentrations[i]);
            }

        }

        /// <summary>
        /// Read calibration level info from a string
        /// </summary>
        /// <param name="levelDataString">In CSV format, 
        /// level data must include numbers for a certain level && follow the 
        /// compound name specified in the first column of the same row. Due to 
        /// the allowance of a comma sign in the string, a compound name string can be 
        /// surrounded by a pair of quotation marks.
        /// </param>
        private void ReadCalibrationLevelsInCSVFormat(string levelDataString)
        {
            // Lines may end in CR LF or LF alone, whatever the system's own line end.
            string[] lines = levelDataString.Split(new string[] { 
                                            "\r\n", "\n" }
                                            , StringSplitOptions.RemoveEmptyEntries);

            // use compound name as key to sort the levels, store their concentrations
            Dictionary<string, List<double>> levels = new Dictionary<string, List<double>>();

            // In order to allow a comma inside a compound name, 
            // check to see which char is used as a "comma" 
            // in csv file. If '.' is used as decimalSeparator, then
            // use ',' to number separator; otherwise, use ';' to separate numbers.
            int expectedFieldNum = 0;
            // The separator follows the current culture: ',' when the decimal mark is '.',
            // otherwise ';'. Numbers are parsed further down with the same culture.
            char splitChar = (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "."? ',' : ';');
            foreach (string line in lines)
            {
                string compName = null;
                string[] fields = null;

                // if the 1st field in the line is quoted, then treat it as one field
                // otherwise split the line by comma
                if (line.StartsWith("\""))
                {
                    // The last quote on the line closes the name, so a name may contain quotes and
                    // commas. The character right after that quote is assumed to be the separator
                    // and is skipped.
                    int index = line.LastIndexOf('\"');
                    if (index == 0)
                    {
                        CultureInfo currCulture = CultureInfo.CurrentUICulture;
                        string msg = String.Format(currCulture, 
                                    ExceptionMessages.ErrMsg_InvalidQuotedCompoundName,
                                    line);
                        throw new ApplicationException(msg);
                    }

                    compName = line.Substring(1, index - 1);
                    string remain = line.Substring(index + 2);

                    string[] remainFields = remain.Split(splitChar);

                    // copy full fields
                    fields = new string[remainFields.Length + 1];
                    fields[0] = compName;
                    remainFields.CopyTo(fields, 1);
                }
                else
                {
                    fields = line.Split(splitChar);
                }

                // verify the number of fields is valid
                if (expectedFieldNum == 0)
                {
                    // The first line sets the field count that every later line must match. The
                    // count includes the separately extracted quoted name.
                    expectedFieldNum = fields.Length;
                    if (expectedFieldNum == 0)
                    {
                        CultureInfo currCulture = CultureInfo.CurrentUICulture;
                        string msg = String.Format(currCulture, 
                                        ExceptionMessages.ErrMsg_InvalidLevelRecord, line);
                        throw new ApplicationException(msg);
                    }
                }
                else if (fields.Length != expectedFieldNum)
                    throw new ApplicationException(
                                    ExceptionMessages.ErrMsg_InconsistentFieldCount);

                // get compound name as first field if it's not been set yet
                if (compName == null)
                    compName = fields[0];

                // point to the 1st level field
                const int firstLevelId = 3;
                // Columns 0-2 are the name and two ignored fields, so at least four fields are
                // needed. For example, "A,x,y,1,5,10" gives levels 1, 5, 10.
                if (fields.Length <= firstLevelId)
                {
                    CultureInfo currCulture = CultureInfo.CurrentUICulture;
                    string msg = String.Format(currCulture 
                                , ExceptionMessages.ErrMsg_NoLevelFieldsFound
                                , compName);
                    throw new ApplicationException(msg);
                }

                List<double> conList = new List<double>(fields.Length - firstLevelId);
                for (int i = firstLevelId; i < fields.Length; i++)
                {
                    conList.Add(double.Parse(fields[i],
                                CultureInfo.CurrentCulture));
                }

                // When a compound name repeats, only its first line is used.
                if (!levels.ContainsKey(compName))
                    levels.Add(compName, conList);
            }

            // find all compounds with given name and update their levels
            StringBuilder compNotFound = new StringBuilder();
            foreach (string compName in levels.Keys)
            {
                // single quote must be escaped
                string escapedCmpName = compName.Replace("\'", "\'\'");
                QuantitationDataSet.TargetCompoundRow[] compoundRows
                    = (QuantitationDataSet.TargetCompoundRow[])
                    _methodSetup.MethodDataSet.TargetCompound
                    .Select("BatchID=" + MethodSetupSession.BatchID + " AND SampleID="
                        + MethodSetupSession.SampleID + " AND CompoundName=\'" + escapedCmpName + "\'");

                // Missing names are collected rather than thrown at once, so every matching
                // compound is still updated before the combined error is raised.
                if (compoundRows.Length == 0)
                {
                    CultureInfo currCulture = CultureInfo.CurrentUICulture;
                    string msg = String.Format(currCulture
                                , ExceptionMessages.ErrMsg_CompoundNameNotFound
                                , compName);
                    compNotFound.Append(msg);
                    compNotFound.Append(Environment.NewLine);
                }

                foreach (QuantitationDataSet.TargetCompoundRow compoundRow
                    in compoundRows)
                {
                    _methodSetup.MethodDataSet.DeleteAllCalibrationRows(compoundRow);
                    List<double> cons = levels[compName];

                    for (short i = 0; i < cons.Count; i++)
                    {
                        CalibrationRowId calibrationRowId = new CalibrationRowId(
                            compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID, i);

                        // Imported levels are named "1", "2", ... in file column order, regardless
                        // of concentration.
                        string levelName = (i + 1).ToString(CultureInfo.InvariantCulture);
                        _methodSetup.MethodDataSet.AddCalibrationLevel(calibrationRowId,
                            CalibrationType.Amount, levelName, cons[i]);
                    }
                }
            }

            if (compNotFound.Length > 0)
                throw new ApplicationException(compNotFound.ToString());
        }

        #endregion
    }
}
