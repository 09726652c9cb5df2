/*
 * Rebuilds and updates a result view from cached mark data and from server responses.
 * GenerateResultData builds a fresh Data object from shared caches, fills its marks either from
 * combined subject marks or from indexed raw rows, and asks it to compute results.
 * OnCheckedChangedAsync turns the dropdown selection into mark totals, a progress figure and
 * qualification flags. UpdateMarkSheetCards either saves confirmation flags or fetches processed
 * results per selected card, merges them into local records, regenerates Data and shows a report.
 * The publish and issue buttons load a result master into the shared `_resultMaster` field and
 * open a confirm modal, and the modal callbacks save that master without awaiting.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using NepDate;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Students.Components.Students;
using Microsoft.AspNetCore.Components.Sections;

namespace Allevik.Scoms.Examination.Components.EvaluationReports
{
    public partial class ResultComponent : ComponentBase
    {
        /// <summary>
        /// Each confirm-modal callback clears its own flag before doing any work, so the modal
        /// closes even when nothing is saved; PublishBtnClick and IssueBtnClick set theirs only
        /// after the result master has loaded.
        /// </summary>
        private bool _processMarksModalVisible;
        private bool _publishProcessModalVisible;
        private bool _issueProcessModalVisible;
        private MarkLedgersDto? ledgerDto;
        private ConfirmModal issueModalRef = null!;
        private SearchableDropdown? admissionNoDropdown;
        private ConfirmModal supportRequestModal = default!;
        /// <summary>
        /// Passed unchanged to Data.GenerateResultData in both branches of GenerateResultData.
        /// </summary>
        private Dictionary<int, decimal> extraMarksByExamId;
        /// <summary>
        /// Every call replaces Data with a new instance built from the same caches, so earlier
        /// result state in Data is discarded and recomputed. When `_combinedSubjectMarks` is
        /// loaded, marks come from it; otherwise they come from `_data` rows located through
        /// `_dataDirectory`.
        /// </summary>
        private void GenerateResultData()
        {
            if (_combinedSubjectMarks != null)
            {
                Data = new(_studentCache, _markSheetCache, _subjectCache, _markCache, _resultMasterCache, _resultSetupSubjectCache, ledgerType);
                // Filter data based on selected mark sheet card IDs
                if (multiple)
                {
                    // Only the groups whose key is in fromMarkSheetCardIds are flattened and
                    // merged. For example, keys 5, 7 and 9 with selected ids {5, 9} merge the mark
                    // lists of cards 5 and 9 and ignore card 7. Without multiple, the whole
                    // combined map is assigned as is.
                    var combined = _combinedSubjectMarks
                        .Where(x => fromMarkSheetCardIds.Contains(x.Key))
                        .SelectMany(x => x.Value)
                        .ToList();
                    Data.SubjectMarks.AddOrUpdate(combined);
                }
                else
                    Data.SubjectMarks = _combinedSubjectMarks;
                Data.GenerateResultData(extraMarksByExamId);
                // GPA is rounded to two decimals only in this branch, for example 3.456 becomes
                // 3.46; the branch below leaves Gpa exactly as computed.
                Data.ResultData.ForEach(x => x.Gpa = Math.Round(x.Gpa, 2));
            }
            else
            {
                Data = new(_studentCache, _markSheetCache, _subjectCache, _markCache, _resultMasterCache, _resultSetupSubjectCache, ledgerType);
                var markSheetCardIds = new List<int>();  
                // The head student's card ids come from the count cache of the group. The code
                // skips headMarkSheetCardCountIndex entries and takes markSheetCardsCount of them.
                // For example, cards [11, 12, 13, 14] with index 1 and count 2 give [12, 13]. When
                // head is null no entry matches and the list stays empty.
                if (_markSheetCardCountCache.TryGetValue(fromMarkSheetGroupId, out List<DtoForMarkSheetCardCount>? value))
                {
                    var markSheetCardCount = value.Where(x => x.StudentId == head?.StudentId);

                    if (markSheetCardCount.Any())
                        markSheetCardIds = markSheetCardCount.Skip(headMarkSheetCardCountIndex)
                        .Take(markSheetCardsCount).Select(x => x.MarkSheetCardId).ToList();
                }
                // Filter data based on selected mark sheet card IDs
                if (multiple)
                {
                    // Maps each exam id to the data indexes of rows that belong to the group and
                    // to one of the chosen cards. An empty card list gives an empty map, so no
                    // marks are loaded below.
                    var directory = _dataDirectory.Where(x => x.GroupId == fromMarkSheetGroupId && markSheetCardIds.Contains(x.MarkSheetCardId))
                        .GroupBy(x => x.ExamId).ToDictionary(x => x.Key, x => x.Select(x=>x.DataIndex).ToList())!;
                    
                    // A row is kept only if its exam id is in the map and its DataIndex is in that
                    // exam's list. Without multiple, rows are chosen by markSheetCardId alone.
                    Data.InitializeMarksByReference(_data.Where(x => directory.TryGetValue(x.ExamId, out var indexes) && indexes.Contains(x.DataIndex)).ToList());
                }
                else
                    Data.InitializeMarksByReference(_data.Where(x => x.MarkSheetCardId == markSheetCardId).ToList());

                Data.GenerateResultData(extraMarksByExamId);
            }
            _generatedReportCount = _resultList.Count;
        }
        /// <summary>
        /// In multiple mode with a head row, the dropdown's selected cards are copied into
        /// `selected`, and `ledger.MarkSheetId` is set from the first card. Otherwise the selection
        /// is cleared. The selection then drives the mark summary, the local-storage ledger and,
        /// for semi-manual ledgers, the qualification of each card, and finally the view is
        /// re-rendered.
        /// </summary>
        private async Task OnCheckedChangedAsync()
        {
            // Duplicate multiple entry when multiple checkbox is selected.
            if (multiple && head != null)
            {
                var select = admissionNoDropdown?.SelectedValues;
                if (select != null && select.Any())
                {
                    // Any() has already been checked, so the first entry exists; if its
                    // MarkSheetId is null, Convert.ToInt32 gives 0.
                    ledger.MarkSheetId = Convert.ToInt32(select.FirstOrDefault()?.MarkSheetId);
                    // Clearing first makes `selected` mirror the dropdown exactly instead of
                    // adding the same cards again on each change.
                    selected.Clear();
                    selected.AddRange(select);
                }
            }
            else
            {
                // Leaving multiple mode also empties the dropdown's own selection so the two stay
                // in step; in multiple mode with no head, the dropdown keeps its values but
                // `selected` is still cleared.
                if (!multiple && admissionNoDropdown != null)
                    admissionNoDropdown.SelectedValues.Clear();
                selected.Clear();
            }

            if (selected.Count > 0)
            {
                // A deferred query over all combined marks whose card id is among the selected
                // ones; each later use (Any, Count, the joins) runs the filter again.
                var mSelected = _combinedSubjectMarks?.SelectMany(x => x.Value).Where(m => selected.Select(x => x.MarkSheetCardId).Contains(m.MarkSheetCardId));
                if (mSelected != null && mSelected.Any())
                {
                    var isAbsent = mSelected.Where(x => x.IsAbsent).ToList();

                    // Share of non-absent marks as a percentage; for example, 20 marks with 5
                    // absent give (20 - 5) / 20 * 100 = 75. The divisor is never zero here because
                    // Any() was checked.
                    markProcessingProgress = new decimal(((Convert.ToDouble(mSelected.Count()) - isAbsent.Count) / Convert.ToDouble(mSelected.Count())) * 100);
                    // Left joins link each present mark to its subject and to the setup row for
                    // its exam and subject. A pass mark is kept only for parts the subject has:
                    // theory when HasTheory is true, practical when HasPractical is true, and
                    // composite only when both are. A missing subject or setup row yields nulls,
                    // which count as zero in the sums below.
                    var totalExpectedMarks = (from s in mSelected.Where(x => !x.IsAbsent)
                                              join subj in subjectMasters.Select(x => x.DataItem) on s.SubjectId equals subj.SubjectID into sj
                                              from s2 in sj.DefaultIfEmpty()
                                              join subjSetupMarks in subjectSetupMasters.Select(x => x.DataItem) on new { Id1 = s.ExamId, Id2 = s.SubjectId }
                                              equals new { Id1 = subjSetupMarks.ExamID, Id2 = subjSetupMarks.SubjectID } into ssm
                                              from s3 in ssm.DefaultIfEmpty()
                                              select new
                                              {
                                                  s.StudentName,
                                                  s.ExamId,
                                                  s.SubjectId,
                                                  s.CreatedAt,
                                                  Theory = s2?.HasTheory == true ? s3?.TheoryPassMarks : null,
                                                  Practical = s2?.HasPractical == true ? s3?.PracticalPassMarks : null,
                                                  Composite = s2?.HasTheory == true && s2.HasPractical == true ? s3?.CompositePassMarks : null
                                              }).ToList();

                    // These inner joins drop marks whose subject is missing from subjectMasters. A
                    // subject with both parts contributes its theory mark here and its practical
                    // mark in the next query, and both end up in the concatenated total.
                    var totalMarksTheory = (from s in mSelected.Where(x => !x.IsAbsent)
                                            join subj in subjectMasters.Select(x => x.DataItem) on s.SubjectId equals subj.SubjectID
                                            where subj.HasTheory == true
                                            select s.TheoryMarks).ToList();

                    var totalMarksPractical = (from s in mSelected.Where(x => !x.IsAbsent)
                                               join subj in subjectMasters.Select(x => x.DataItem) on s.SubjectId equals subj.SubjectID
                                               where subj.HasPractical == true
                                               select s.PracticalMarks).ToList();

                    var total = totalMarksTheory.Concat(totalMarksPractical).ToList();
                    totalMarksObtained = total.Sum();

                    // The summed expected pass marks are divided by 100; for example, theory 32,
                    // composite 40 and practical 8 give 80 / 100 = 0.8.
                    totalMarks = (totalExpectedMarks.Sum(x => x.Theory ?? decimal.Zero)
                                                 + totalExpectedMarks.Sum(x => x.Composite ?? decimal.Zero) + totalExpectedMarks.Sum(x => x.Practical ?? decimal.Zero)) / 100;

                    // Sums the full marks of every loaded exam, not only the selected cards, and
                    // divides by 100.
                    fullMarks = (exams.Sum(x => x.TheoryFullMarks) + exams.Sum(x => x.CompositeFullMarks) + exams.Sum(x => x.PracticalFullMarks)) / 100;

                    // Only in Flexible marking scheme
                    if (selected.First().MarkingScheme == (int)MarkingScheme.Flexible)
                    {
                        // In the flexible scheme, which is read from the first selected card, that
                        // card's mark setup rows replace the exam-based full marks. fullMarks is
                        // divided by 100 but passMarks is not: rows with full marks 100 and 50 and
                        // pass marks 40 and 20 give fullMarks 1.5 and passMarks 60. When
                        // markSetupMarks is null, the exam-based value stays.
                        if (markSetupMarks != null)
                        {
                            var markData = markSetupMarks.Where(x => x.MarkSheetCardId == selected.FirstOrDefault()?.MarkSheetCardId).ToList();

                            fullMarks = markData.Sum(x => x.FullMarks) / 100;
                            passMarks = markData.Sum(x => x.PassMarks);
                        }
                    }
                }
                else
                {
                    // If no marks are found for the selected cards, this is treated like an empty
                    // selection: the figures are zeroed and the selection is cleared, so the steps
                    // below see no cards. passMarks is not reset here.
                    markProcessingProgress = 0;
                    fullMarks = 0;
                    totalMarksObtained = 0;
                    totalMarks = 0;
                    selected.Clear();
                }
            }
            else
            {
                markProcessingProgress = 0;
                fullMarks = 0;
                totalMarksObtained = 0;
                totalMarks = 0;
                selected.Clear();
            }
            // Fetch data from local storage
            string key = ResultConstants.ResultLedger + this.ComponentId;
            var ledgerLocalStorage = await localStorageService.GetItemAsync<MarkLedgersDto>(key);
            if (ledger != null)
            {
                // With nothing selected, the stored ledger is deleted; with a selection, the
                // in-memory ledger replaces the stored copy for the qualification step that
                // follows.
                if (selected.Count == 0 && ledgerLocalStorage != null)
                    await localStorageService.RemoveItemAsync(key);
                else if (selected.Count > 0)
                    ledgerLocalStorage = ledger;
            }
            // Update qualification data on semi-manual result.
            if (ledger.ResultLedgerType == ResultLedgerType.SemiManual.ToString())
            {
                // In semi-manual mode, each selected card takes IsQualified and RemarkContent from
                // the remark of the head student's ledger entry that matches the card id. Cards
                // with no matching student or remark keep their current values. When there is no
                // ledger at all, every selected card is marked qualified with a fixed message.
                if (ledgerLocalStorage is not null)
                {
                    foreach (var l in selected)
                    {
                        // The lookup depends only on head's student id and not on the card, so the
                        // same student ledger is found for every selected card.
                        var studentLedger = ledgerLocalStorage.StudentResultLedgers.FirstOrDefault(l => l.StudentID == head?.StudentId);
                        if (studentLedger != null)
                        {
                            var studentQualification = studentLedger.ResultRemarks.ResultRemark.FirstOrDefault(q => q.MarkSheetCardID == l.MarkSheetCardId);
                            if (studentQualification != null)
                            {
                                l.Qualified = studentQualification.IsQualified;
                                l.QualificationMessages = studentQualification.RemarkContent;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var l in selected)
                    {
                        l.Qualified = true;
                        l.QualificationMessages = "Final-Qualified";
                    }
                }
            }
            // Called explicitly because the fields above were set after awaits, so the component
            // must re-render to show them.
            StateHasChanged();
        }
        /// <summary>
        /// Enum names kept as strings; `ledger.ResultLedgerType` is compared against such a string
        /// when deciding the semi-manual path.
        /// </summary>
        protected readonly List<string> resultLedgerTypes = new List<string> { ResultLedgerType.Auto.ToString(),
            ResultLedgerType.SemiManual.ToString(),
            ResultLedgerType.Manual.ToString() };
        protected readonly List<string> filterTypes = new List<string> { MarkProcessingFilterType.AbsentWithoutMarks.ToString()
    };
        /// <summary>
        /// Exports registrations of head's group whose batch id equals the ledger session converted
        /// to an integer. Each row keeps its class and section ids and orders beside the evaluation
        /// columns.
        /// </summary>
        private async Task DownloadSoft(bool download = true)
        {
            var data = _registrations.Where(x => x.GroupId == head?.GroupId && x.BatchId == Convert.ToInt32(ledger.Session))
                .Select(r => new ExportColumnsDto<EvaluationDto>
                {
                    Columns = r,
                    ClassOrder = r.ClassOrder,
                    SectionOrder = r.SectionOrder,
                    ClassId = r.ClassId,
                    SectionId = r.SectionId
                }).ToList();

            // Subjects are passed in display order.
            List<DtoForSubject> subjects = subjectMasters!
                     .Select(x => x.DataItem)
                     .OrderBy(x => x.SubjectDisplayOrder)
                     .ToList();

            // The export is built by the master client from the rows and subjects with empty note
            // contents; the returned bytes are downloaded as an Excel file.
            byte[]? exported = await masterClient.ExportExamResultDataAsync(
                   new DtoForDownloadExamResultData()
                   {
                       EvaluationName = ledger.EvaluationName,
                       Columns = data,
                       Subjects = subjects,
                       NoteContents = string.Empty
                   });

            // The name joins the evaluation name, year and session with single spaces.
            string fileName = ledger.EvaluationName + " " + ledger.Year + " " + ledger.Session;

            await fileUtilityJs.BlobDownload(fileName, exported, FileTypes.MSExcel);
        }
        private void PublishProcess(bool action)
        {
            _publishProcessModalVisible = false;
            // The modal closes before anything else. The save below runs only when the action is
            // confirmed, and it is started without awaiting.
            if (action && _resultMaster != null)
            {
                // The flag is set on the loaded master before the save so that the save carries
                // it; when no master is loaded, confirming does nothing.
                _resultMaster.IsPublished = true;
                _ = AddResultMaster();
            }
        }
        private void IssueProcess(bool action)
        {
            _issueProcessModalVisible = false;
            if (action && _resultMaster != null)
            {
                // Same flow as publishing, except that IsIssued is set.
                _resultMaster.IsIssued = true;
                _ = AddResultMaster();
            }
        }
        private async Task AddResultMaster()
        {
            if (_resultMaster != null)
            {
                // The issue date is overwritten on every save, including publish-only saves, with
                // today's date: the English date of today's NepaliDate.
                _resultMaster.IssueDate = NepaliDate.Now.EnglishDate;
                var result = await resultMasterClient.ResultMasterSaveAsync(_resultMaster);
                // Print logs are written only after a successful save.
                if (result.Success)
                    await AddResultReportPrintLogs(_resultMaster);
                // The button visibility entries are added whether or not the save succeeded.
                // TryAdd leaves an existing key untouched, so a button whose entry is already
                // present keeps its earlier value.
                _processButtonVisibilities.TryAdd(ProcessButtons.publishBtnProcess.ToString(), false);
                _processButtonVisibilities.TryAdd(ProcessButtons.issueBtnProcess.ToString(), false);
            }
        }
        private async Task OpenMarkProcessingReports(string result)
        {
            // Stores the chosen result for UpdateMarkSheetCards and the report step, then resets
            // the hyper-text dropdown to an empty value.
            processingResult = result;
            if(openReportHyperTextDropdown != null)
            {
                await openReportHyperTextDropdown.ValueChanged("");
            }
        }
        private void ProcessMarks()
        {
            _processMarksModalVisible = false;
            // The modal closes first, and the update is started without being awaited.
            _ = UpdateMarkSheetCards();
        }
        /// <summary>
        /// Pass or Fail fetches processed results for each selected card, merges them into local
        /// result records, regenerates Data, reselects the previously chosen row and shows the
        /// report. Any other value sets IsConfirmed on the selected cards and saves them as a
        /// collection. On a successful save with Process, this method is called again.
        /// </summary>
        private async Task UpdateMarkSheetCards()
        {
            if (selected != null && selected.Count != 0)
            {
                if (processingResult == MarkProcessingResults.Pass.ToString() || processingResult == MarkProcessingResults.Fail.ToString())
                {
                    IsSpinning = true;
                    var responses = new List<MarkProcessingApiResponse>();
                    foreach (var masterCard in selected)
                    {
                        // Cards are requested one after another; a failed request only shows an
                        // info notice, and the remaining cards are still processed.
                        var result = await markSheetCardClient.GetResultAsync(masterCard.MarkSheetCardId, masterCard.LedgerId);
                        if (result.Success && result.Data != null)
                            responses.Add(result.Data);
                        else
                            Notifier.Info(result.Message!);
                    }
                    // Include mark processing data to result index.
                    if (resultIndex.Count > 0)
                    {
                        foreach (var response in responses)
                        {
                            foreach (var resultData in response.ResultData)
                            {
                                // Check if grading system exists in a mark processing result data.
                                if (resultData != null && _resultData != null && _resultData.Any(x => x.ResultId == resultData.ResultId))
                                {
                                    var tempResults = _resultData.SelectMany(x => x).Where(x => x.ResultId == resultData.ResultId).ToList();
                                    if (tempResults != null && tempResults.Count > 0)
                                    {
                                        foreach (var result in tempResults)
                                        {
                                            if (result != null && resultData.MarkSheetCardId == result.MarkSheetCardId)
                                            {
                                                result.TotalMarks = resultData.TotalMarks;
                                                result.TotalFullMarks = resultData.TotalFullMarks;
                                                result.TotalExemptionFullMarks = resultData.TotalExemptionFullMarks;
                                                result.TotalCreditPoints = resultData.TotalCreditPoints;
                                                result.Qualified = resultData.Qualified;
                                                result.AGpa = resultData.AGpa;
                                                result.FailNo = resultData.FailNo;
                                                result.Gpa = resultData.Gpa;
                                                result.ResultType = processingResult;
                                                result.Percentage = resultData.Percentage;
                                                // Update draft status for result data.
                                                result.IsDraft = false;

                                                // Update graded subject values
                                                var gradedSubjects = new List<ResultGradedSubjects>();
                                                // Each incoming grade updates the local entry that
                                                // has the same card, subject and sub-subject. The
                                                // record's list is then replaced by only the matched
                                                // entries, so grades with no local match are
                                                // dropped. If the response has no graded subjects,
                                                // the record keeps its current list.
                                                if (resultData.ResultGradedSubjects != null)
                                                {
                                                    foreach (var grade in resultData.ResultGradedSubjects)
                                                    {
                                                        if (grade != null && _resultGradedSubjects != null)
                                                        {
                                                            var resultGradedSubject = _resultGradedSubjects.FirstOrDefault(x => x.MarkSheetCardId == grade.MarkSheetCardId && grade.SubjectId == x.SubjectId && grade.SubSubjectId == x.SubSubjectId);
                                                            if (resultGradedSubject != null)
                                                            {
                                                                resultGradedSubject.Grade = grade.Grade;
                                                                resultGradedSubject.GradePoints = grade.GradePoints;
                                                                resultGradedSubject.Percentage = grade.Percentage;
                                                                resultGradedSubject.ExemptGrade = grade.ExemptGrade;
                                                                resultGradedSubject.CumulativeAGpa = grade.CumulativeAGpa;
                                                                resultGradedSubject.CumulativeGpa = grade.CumulativeGpa;

                                                                gradedSubjects.Add(resultGradedSubject);
                                                            }
                                                        }
                                                    }
                                                    result.ResultGradedSubjects = gradedSubjects;
                                                }
                                                // Update result subject values
                                                var restultSubjects = new List<ResultSubject>();
                                                // Same matching and replacement as for graded
                                                // subjects, keyed by card, subject and sub-subject.
                                                if (resultData.ResultSubjects != null)
                                                {
                                                    foreach (var subject in resultData.ResultSubjects)
                                                    {
                                                        if (subject != null && _resultSubjects != null)
                                                        {
                                                            var resultSubject = _resultSubjects.FirstOrDefault(x => x.MarkSheetCardId == subject.MarkSheetCardId && subject.SubjectId == x.SubjectId && subject.SubSubjectId == x.SubSubjectId);
                                                            if (resultSubject != null)
                                                            {
                                                                resultSubject.TotalMarks = subject.TotalMarks;
                                                                resultSubject.FullMarks = subject.FullMarks;
                                                                resultSubject.PassMarks = subject.PassMarks;
                                                                resultSubject.GradePoints = subject.GradePoints;
                                                                resultSubject.Grade = subject.Grade;
                                                                resultSubject.Qualified = subject.Qualified;

                                                                restultSubjects.Add(resultSubject);
                                                            }
                                                        }
                                                    }
                                                    result.ResultSubjects = restultSubjects;
                                                }
                                                // Update result creditStar values
                                                var creditStars = new List<ResultCreditStar>();
                                                // Same matching and replacement for credit stars;
                                                // only star points, bonus points and total star
                                                // points are copied.
                                                if (resultData.ResultCreditStars != null)
                                                {
                                                    foreach (var star in resultData.ResultCreditStars)
                                                    {
                                                        if (star != null && _resultCreditStars != null)
                                                        {
                                                            var creditStar = _resultCreditStars.FirstOrDefault(x => x.MarkSheetCardId == star.MarkSheetCardId && star.SubjectId == x.SubjectId && star.SubSubjectId == x.SubSubjectId);
                                                            if (creditStar != null)
                                                            {
                                                                creditStar.StarPoints = star.StarPoints;
                                                                creditStar.BonusPoints = star.BonusPoints;
                                                                creditStar.TotalStarPoints = star.TotalStarPoints;

                                                                creditStars.Add(creditStar);
                                                            }
                                                        }
                                                    }
                                                    result.ResultCreditStars = creditStars;
                                                }
                                                Data.UpdateResultData(result);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Check result status for draft or saved
                                    resultData!.IsDraft = false;

                                }
                            }
                        }
                        Data.UpdateResultIndex(resultIndex);
                    }
                    // Or remove grading system from a result data.
                    else
                    {
                        if (_resultData != null && _resultData.Any())
                        {
                            var allRecords = _resultData.SelectMany(x => x).ToList();
                            if (allRecords != null)
                            {
                                allRecords.ToList().RemoveAll(x => selected.Select(x => x.MarkSheetCardId).Contains(x.MarkSheetCardId));
                            }
                        }
                    }
                    // Regenerating rebuilds `_resultList`, so the previously selected row is
                    // looked up again by RowUniqueId. The scroll is started without awaiting and
                    // uses id 0 when no row is found.
                    GenerateResultData();

                    _selectedRow = _resultList.FirstOrDefault(x => x.RowUniqueId == selectedResultRow.RowUniqueId);

                    _ = ScrollToRow(_selectedRow?.ResultId ?? 0);

                    await ShowMarkProcessingReport();
                }
                else
                {
                    // Update marksheet
                    selected.ForEach(selected => selected.IsConfirmed = processingResult == MarkProcessingResults.Draft.ToString() ? false : true);

                    var response = await markSheetCardClient.UpdateMarkSheetCardCollectionAsync(selected);

                    if (response.Success)
                    {
                        // Call Mark processing process after successfull update of markSheet
                        if (processingResult == MarkProcessingResults.Process.ToString())
                            await UpdateMarkSheetCards();
                    }
                }
            }
        }
        private async Task ShowMarkProcessingReport()
        {
            // The modal is closed first and reopened only after the report data has been injected;
            // without a report editor it stays closed.
            openModal = false;
            if (reportEditorRef != null)
            {
                string result = processingResult;
                if (string.IsNullOrWhiteSpace(result))
                {
                    result = processingResult == MarkProcessingResults.Draft.ToString() ?
                        MarkProcessingResults.Pass.ToString() : processingResult;
                }
                // Pass selects the mark sheet report template; any other value selects the fail
                // student list.
                var markProcessingName = result == MarkProcessingResults.Pass.ToString() ?
                    TemplateTypes.MarkSheetReport.ToString() : TemplateTypes.FailStudentListReport.ToString();

                // A numeric dropdown value picks the model with that id; otherwise the model named
                // after OriginalModel is used. If neither is found, the model id passed on is
                // null.
                if (long.TryParse(openReportDropdown?.Value, out long modelId))
                {
                    selectedResultModel = _allResultModelList.FirstOrDefault(m => m.ID == (int)modelId);
                }
                else
                {
                    selectedResultModel = _allResultModelList.FirstOrDefault(m=> m.ResultModel!.ModelName == ResultModels.OriginalModel.ToString());
                }

                hyperDocReport = await reportEditorRef.InjectData<ResultData>(markProcessingName, dataList: markProcessData, resultModelId: selectedResultModel?.ID.ToString());
                openModal = true;
            }
        }
        private void ConfirmSupportRequest(bool confirm)
        {
            // The modal is hidden whatever the answer.
            supportRequestModal.HideModal();
        }
        private async Task PublishBtnClick(int masterId)
        {
            // The master is reloaded on each click, so the confirm callback saves the latest copy;
            // publish and issue share this single field.
            _resultMaster = await resultMasterClient.GetResultMasterAsync(masterId);
            _publishProcessModalVisible = true;
        }
        private async Task IssueBtnClick(int masterId)
        {
            _resultMaster = await resultMasterClient.GetResultMasterAsync(masterId);
            _issueProcessModalVisible = true;
        }
    }
}
