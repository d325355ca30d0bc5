/*
 * String tags naming where a navigation began: lesson result restart or next, the lesson list, the
 * pad screen, the bottom premium bar or the catalogue. They match string origin parameters such as
 * navigationOrigin in LessonManager.StartLesson.
 */
namespace SamplerScripts.Common {
    public static class NavigationOrigin {
        public const string FromLessonResultRestart = "LESSON_RESULT_SCREEN_RESTART_BUTTON";
        public const string FromLessonResultNext = "LESSON_RESULT_SCREEN_NEXT_BUTTON";
        public const string FromLessonList = "LESSON_LIST_SCREEN";
        public const string FromPadScreen = "PAD_SCREEN";
        public const string FromBottomPremiumuBar = "BOTTOM_PREMIUM_BAR";
        public const string FromCatalogueScreen = "CATALOGUE_SCREEN";
    }
}
