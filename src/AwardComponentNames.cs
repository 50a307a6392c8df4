namespace rogue
{
    public partial class AwardComponent
    {
        /// <summary>
        /// Longest line of a title; the awards screen and the pop-up show titles beside and inside
        /// the award image.
        /// </summary>
        const int AwardTitleLineLength = 24;

        /// <summary>
        /// Breaks each long title into lines at the last space that keeps a line within
        /// AwardTitleLineLength. GetAward compares titles with the line breaks turned back into
        /// spaces, so callers still name an award by its one-line title.
        /// </summary>
        private static void UpdateAwardNames()
        {
            foreach (Award _award in AwardList)
            {
                string title = IgnoreLineBreaks(_award.Title);
                string wrapped = "";
                while (title.Length > AwardTitleLineLength && title.LastIndexOf(' ', AwardTitleLineLength) > 0)
                {
                    int cut = title.LastIndexOf(' ', AwardTitleLineLength);
                    wrapped += title.Substring(0, cut) + "\n";
                    title = title.Substring(cut + 1);
                }
                _award.Title = wrapped + title;
            }
        }
    }
}
