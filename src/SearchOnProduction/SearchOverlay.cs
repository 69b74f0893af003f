/*
 * Draws an IMGUI search button and text field next to the crafting tabs, and narrows the recipe
 * list to recipes whose product names match the typed words. Each OnGUI pass, Draw measures the
 * tab row in screen space and chooses between an inline toolbar and a fallback row under the tabs.
 * It then handles clicks and focus, and on every text change calls
 * InventoryGui.UpdateCraftingPanel through reflection; the recipe filtering itself happens in
 * FilterRecipes, called from the UpdateRecipeList prefix. All state is static and shared between
 * Update, OnGUI and the Harmony patches. Code outside OnGUI only sets a request flag, and the next
 * Draw clears the IMGUI focus.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace NORRONEX.SearchOnProduction
{
    internal static class SearchOverlay
    {
        /// <summary>
        /// Name set with SetNextControlName so FocusControl and GetNameOfFocusedControl can
        /// identify the text field.
        /// </summary>
        private const string SearchControlName = "SearchOnProduction.SearchField";
        private const int MaximumSearchLength = 128;
        /// <summary>
        /// Base sizes in reference units, multiplied by the UI scale; at scale 1.5 the button is 36
        /// wide unless the tab height is smaller.
        /// </summary>
        private const float ButtonWidth = 24f;
        private const float HorizontalGap = 4f;
        private const float PanelMargin = 5f;
        /// <summary>
        /// Shared buffer filled by FindLastTabRight on each draw.
        /// </summary>
        private static readonly List<Selectable> TabSelectables = new List<Selectable>();

        private static string _query = string.Empty;
        private static bool _isOpen;
        private static bool _hasKeyboardFocus;
        /// <summary>
        /// Set when the button opens the field; it is consumed in the same Draw pass, after the
        /// text field has been declared.
        /// </summary>
        private static bool _focusNextDraw;
        /// <summary>
        /// Request to call GUI.FocusControl(null) during the next OnGUI pass. Reset and
        /// ReleaseKeyboardFocus can run outside OnGUI, so they only raise this flag.
        /// </summary>
        private static bool _clearFocusOnNextDraw;
        /// <summary>
        /// Last frame on which HasKeyboardFocus still reports true after a release; int.MinValue
        /// means no block.
        /// </summary>
        private static int _blockFocusUntilFrame = int.MinValue;
        /// <summary>
        /// Stops RefreshRecipeList from starting again while the invoked game method is still
        /// running.
        /// </summary>
        private static bool _refreshInProgress;
        private static bool _warnedRefreshFailure;
        private static MethodInfo _updateCraftingPanelMethod;

        private static Texture2D _searchIcon;
        private static GUIStyle _buttonStyle;
        private static GUIStyle _fieldStyle;
        /// <summary>
        /// -1 never equals a clamped font size, so the first EnsureStyles call always builds both
        /// styles.
        /// </summary>
        private static int _buttonFontSize = -1;
        private static int _fieldFontSize = -1;
        /// <summary>
        /// Written by TryGetToolbarRects on each draw and read by the UpdateRecipeList postfix.
        /// </summary>
        private static bool _usesFallbackRow;

        internal static bool UsesFallbackRow => _usesFallbackRow;

        internal static bool HasActiveCraftingStation
        {
            get
            {
                Player player = Player.m_localPlayer;
                // Without a crafting station, FilterRecipes leaves the list untouched and Draw
                // shows no toolbar.
                return player != null && player.GetCurrentCraftingStation() != null;
            }
        }

        internal static bool HasKeyboardFocus
        {
            get
            {
                // Example: a release on frame 100 sets the block to 101, so this stays true for
                // the rest of frame 100 and all of frame 101.
                return _hasKeyboardFocus || Time.frameCount <= _blockFocusUntilFrame;
            }
        }

        internal static void Reset(InventoryGui gui)
        {
            // A focus clear is requested only if the field held focus, so a reset does not clear
            // focus that another control holds.
            if (_hasKeyboardFocus)
            {
                _clearFocusOnNextDraw = true;
            }

            // The query is dropped without calling RefreshRecipeList; the list update that follows
            // runs with an empty query and is not filtered.
            _query = string.Empty;
            _isOpen = false;
            _hasKeyboardFocus = false;
            _focusNextDraw = false;
            _usesFallbackRow = false;
            // Lifts any release block, so HasKeyboardFocus turns false at once.
            _blockFocusUntilFrame = int.MinValue;
        }

        internal static void HandleKeyboardInput()
        {
            if (!_hasKeyboardFocus)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape))
            {
                ReleaseKeyboardFocus();
            }
        }

        /// <summary>
        /// Example: with the query "ir", a recipe is kept if any word of its product names starts
        /// with "ir". With "iron nails", if any product name tokenizes to exactly ["iron","nails"],
        /// only those recipes remain; if none does, every recipe where each query word starts some
        /// product word remains, in any order.
        /// </summary>
        internal static void FilterRecipes(ref List<Recipe> recipes)
        {
            string query = _query.Trim();
            // A blank query, a null list or the lack of a crafting station leaves the list
            // unchanged.
            if (string.IsNullOrWhiteSpace(query) || recipes == null || !HasActiveCraftingStation)
            {
                return;
            }

            string[] queryWords = Tokenize(query);
            // A query made only of separators, such as "--", yields no words, and nothing is
            // filtered.
            if (queryWords.Length == 0)
            {
                return;
            }

            List<Recipe> exactMatches = new List<Recipe>();
            List<Recipe> prefixMatches = new List<Recipe>(recipes.Count);
            for (int recipeIndex = 0; recipeIndex < recipes.Count; recipeIndex++)
            {
                Recipe recipe = recipes[recipeIndex];
                List<string> productNames = GetProductNames(recipe);

                // Exact matching is used only for queries of two or more words. A single word such
                // as "iron" keeps every prefix match rather than collapsing to one product.
                if (queryWords.Length > 1 && IsExactProductMatch(productNames, queryWords))
                {
                    exactMatches.Add(recipe);
                }
                else if (AllWordsMatch(productNames, queryWords))
                {
                    prefixMatches.Add(recipe);
                }
            }

            // Multiple exact names collapse to that product only. Otherwise retain every prefix match.
            recipes = queryWords.Length > 1 && exactMatches.Count > 0 ? exactMatches : prefixMatches;
        }

        internal static void Draw()
        {
            InventoryGui gui = InventoryGui.instance;
            // Even with the inventory hidden, a pending focus clear is carried out, so released
            // focus never lingers in IMGUI.
            if (gui == null || !InventoryGui.IsVisible())
            {
                ClearFocusIfRequested();
                return;
            }

            // With no station or no active crafting panel, the fallback shift is undone and
            // nothing is drawn.
            if (!HasActiveCraftingStation || gui.m_recipeListRoot == null || gui.m_crafting == null || !gui.m_crafting.gameObject.activeInHierarchy)
            {
                _usesFallbackRow = false;
                SearchToolbarLayout.SetFallback(gui, false);
                ClearFocusIfRequested();
                return;
            }

            if (!TryGetToolbarRects(gui, out Rect buttonRect, out Rect fieldRect, out float scale))
            {
                _usesFallbackRow = false;
                SearchToolbarLayout.SetFallback(gui, false);
                ClearFocusIfRequested();
                return;
            }

            // Applied on every draw; SetFallback changes the layout only when the decision flips.
            SearchToolbarLayout.SetFallback(gui, _usesFallbackRow);
            EnsureStyles(scale);
            int previousDepth = GUI.depth;
            // A lower GUI.depth draws above OnGUI output that uses a higher depth; the previous
            // depth is restored in the finally block.
            GUI.depth = -100;

            try
            {
                Event current = Event.current;
                bool keepCurrentControlFocus = false;
                ClearFocusIfRequested();
                // A mouse-down outside the button, and outside the field while it is open,
                // releases focus. keepCurrentControlFocus stops the focused-control check further
                // down from marking focus again within this same event.
                if (current != null && current.type == EventType.MouseDown && !buttonRect.Contains(current.mousePosition))
                {
                    bool clickIsInsideOpenField = _isOpen && fieldRect.Contains(current.mousePosition);
                    if (!clickIsInsideOpenField)
                    {
                        if (_hasKeyboardFocus)
                        {
                            ReleaseKeyboardFocus();
                            keepCurrentControlFocus = true;
                        }
                    }
                }
                // Clears IMGUI focus right after a click-triggered release, before the button and
                // field handle the event.
                ClearFocusIfRequested();

                // The open state is read before the button toggles it, so a click either opens or
                // closes, never both.
                bool wasOpen = _isOpen;
                if (GUI.Button(buttonRect, GUIContent.none, _buttonStyle))
                {
                    if (wasOpen)
                    {
                        CloseSearch(gui);
                    }
                    else
                    {
                        _isOpen = true;
                        _focusNextDraw = true;
                    }
                }
                // CloseSearch may have raised a clear request within this event; it is carried out
                // before the field would be drawn.
                ClearFocusIfRequested();

                if (_isOpen)
                {
                    GUI.SetNextControlName(SearchControlName);
                    // TextField returns the edited text, capped at MaximumSearchLength characters.
                    // The list is refreshed only when an ordinal comparison shows the text has
                    // changed.
                    string nextQuery = GUI.TextField(fieldRect, _query, MaximumSearchLength, _fieldStyle);
                    if (!string.Equals(nextQuery, _query, StringComparison.Ordinal))
                    {
                        _query = nextQuery;
                        RefreshRecipeList(gui);
                    }
                }

                if (_isOpen)
                {
                    DrawCloseMark(buttonRect);
                }
                else
                {
                    DrawSearchIcon(buttonRect, scale);
                }

                // Focus is given only after SetNextControlName and TextField in this pass have
                // declared the named control. Dropping the pending clear request keeps it from
                // undoing the new focus on the next pass.
                if (_focusNextDraw && _isOpen)
                {
                    GUI.FocusControl(SearchControlName);
                    _focusNextDraw = false;
                    _hasKeyboardFocus = true;
                    _clearFocusOnNextDraw = false;
                }
                else if (!_isOpen)
                {
                    _hasKeyboardFocus = false;
                }
                else if (!keepCurrentControlFocus)
                {
                    // In all other cases, the flag follows whichever control IMGUI reports as
                    // focused.
                    _hasKeyboardFocus = GUI.GetNameOfFocusedControl() == SearchControlName;
                }

                if (current != null && current.type == EventType.KeyDown && _hasKeyboardFocus)
                {
                    if (current.keyCode == KeyCode.Return || current.keyCode == KeyCode.KeypadEnter || current.keyCode == KeyCode.Escape)
                    {
                        ReleaseKeyboardFocus();
                        // Use marks the key event as consumed for the rest of this OnGUI pass.
                        current.Use();
                    }
                }
            }
            finally
            {
                GUI.depth = previousDepth;
            }
        }

        private static void ClearFocusIfRequested()
        {
            if (_clearFocusOnNextDraw)
            {
                GUI.FocusControl(null);
                _clearFocusOnNextDraw = false;
            }
        }

        /// <summary>
        /// Example: a release on frame 200 keeps HasKeyboardFocus true through frame 201, while
        /// IMGUI focus is cleared on the next draw.
        /// </summary>
        private static void ReleaseKeyboardFocus()
        {
            _hasKeyboardFocus = false;
            _clearFocusOnNextDraw = true;
            _blockFocusUntilFrame = Time.frameCount + 1;
        }

        private static void CloseSearch(InventoryGui gui)
        {
            // If the query was already empty, the list was never filtered and no refresh is
            // needed.
            bool hadText = !string.IsNullOrEmpty(_query);
            _query = string.Empty;
            _isOpen = false;
            _focusNextDraw = false;
            _hasKeyboardFocus = false;
            _clearFocusOnNextDraw = true;
            _blockFocusUntilFrame = Time.frameCount + 1;

            if (hadText)
            {
                RefreshRecipeList(gui);
            }
        }

        /// <summary>
        /// Collects up to three names for the product: the prefab's object name, the shared name
        /// key and that key's localized text. Any missing part is skipped, and a null recipe or
        /// item returns an empty list, which never matches a non-empty query.
        /// </summary>
        private static List<string> GetProductNames(Recipe recipe)
        {
            List<string> names = new List<string>(3);
            if (recipe == null || recipe.m_item == null)
            {
                return names;
            }

            if (!string.IsNullOrEmpty(recipe.m_item.name))
            {
                names.Add(recipe.m_item.name);
            }

            ItemDrop.ItemData data = recipe.m_item.m_itemData;
            if (data == null || data.m_shared == null)
            {
                return names;
            }

            string key = data.m_shared.m_name;
            if (!string.IsNullOrEmpty(key))
            {
                names.Add(key);
            }

            Localization localization = Localization.instance;
            if (localization != null && !string.IsNullOrEmpty(key))
            {
                string localized = localization.Localize(key);
                if (!string.IsNullOrEmpty(localized))
                {
                    names.Add(localized);
                }
            }

            return names;
        }

        /// <summary>
        /// A name matches when its word list has the same length and the same words in the same
        /// order as the query, ignoring case under the current culture.
        /// </summary>
        private static bool IsExactProductMatch(List<string> productNames, string[] queryWords)
        {
            for (int nameIndex = 0; nameIndex < productNames.Count; nameIndex++)
            {
                string[] productWords = Tokenize(productNames[nameIndex]);
                if (productWords.Length == queryWords.Length && WordsEqual(productWords, queryWords))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Words from all product names are pooled, and each query word must start at least one of
        /// them. Order does not matter, and one product word can satisfy several query words, so
        /// "ba ir" matches ["iron","bar"].
        /// </summary>
        private static bool AllWordsMatch(List<string> productNames, string[] queryWords)
        {
            List<string> productWords = new List<string>();
            for (int nameIndex = 0; nameIndex < productNames.Count; nameIndex++)
            {
                string[] tokenized = Tokenize(productNames[nameIndex]);
                for (int wordIndex = 0; wordIndex < tokenized.Length; wordIndex++)
                {
                    productWords.Add(tokenized[wordIndex]);
                }
            }

            for (int queryIndex = 0; queryIndex < queryWords.Length; queryIndex++)
            {
                bool matched = false;
                for (int productWordIndex = 0; productWordIndex < productWords.Count; productWordIndex++)
                {
                    if (productWords[productWordIndex].StartsWith(queryWords[queryIndex], StringComparison.CurrentCultureIgnoreCase))
                    {
                        matched = true;
                        break;
                    }
                }

                if (!matched)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Assumes both arrays have the same length; IsExactProductMatch checks that before
        /// calling.
        /// </summary>
        private static bool WordsEqual(string[] left, string[] right)
        {
            for (int index = 0; index < left.Length; index++)
            {
                if (!string.Equals(left[index], right[index], StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Splits on every character that is not a letter or digit, lowercases with the invariant
        /// culture, and also splits where an uppercase letter follows a lowercase letter or digit.
        /// Example: "HP2Potion" gives ["hp2","potion"], since H and P stay together and the P after
        /// 2 starts a new word. Blank text gives an empty array.
        /// </summary>
        private static string[] Tokenize(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new string[0];
            }

            List<string> words = new List<string>();
            StringBuilder currentWord = new StringBuilder();
            char previous = '\0';

            for (int charIndex = 0; charIndex < text.Length; charIndex++)
            {
                char character = text[charIndex];
                if (!char.IsLetterOrDigit(character))
                {
                    // A separator closes the current word, and because the builder is then empty,
                    // an uppercase letter right after it never triggers the split below.
                    AddCurrentWord(words, currentWord);
                    previous = character;
                    continue;
                }

                // Keep acronyms together and split CamelCase, e.g. "IronBar" becomes "iron" + "bar".
                if (char.IsUpper(character) && currentWord.Length > 0)
                {
                    if (char.IsLower(previous) || char.IsDigit(previous))
                    {
                        AddCurrentWord(words, currentWord);
                    }
                }

                currentWord.Append(char.ToLowerInvariant(character));
                previous = character;
            }

            AddCurrentWord(words, currentWord);
            return words.ToArray();
        }

        private static void AddCurrentWord(List<string> words, StringBuilder currentWord)
        {
            if (currentWord.Length > 0)
            {
                words.Add(currentWord.ToString());
                // Resetting Length to 0 lets one builder be reused for every word.
                currentWord.Length = 0;
            }
        }

        /// <summary>
        /// Converts a UI element's world corners, given by Unity in the order bottom-left,
        /// top-left, top-right, bottom-right, into an IMGUI rectangle. The Y axis is flipped
        /// because GUI coordinates grow downward from the top edge. Example: with Screen.height
        /// 1080, a top edge at screen y 900 becomes GUI y 180. A null transform gives a zero rect,
        /// which callers reject through their width checks.
        /// </summary>
        private static Rect GetScreenRect(RectTransform rectTransform, InventoryGui gui)
        {
            if (rectTransform == null)
            {
                return new Rect();
            }

            Canvas canvas = gui.m_crafting != null ? gui.m_crafting.GetComponentInParent<Canvas>() : null;
            // Screen-space overlay canvases convert with a null camera; other render modes use the
            // canvas's world camera.
            Camera eventCamera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);

            Vector2 bottomLeft = RectTransformUtility.WorldToScreenPoint(eventCamera, corners[0]);
            Vector2 topLeft = RectTransformUtility.WorldToScreenPoint(eventCamera, corners[1]);
            Vector2 topRight = RectTransformUtility.WorldToScreenPoint(eventCamera, corners[2]);
            float xMin = Mathf.Min(bottomLeft.x, topRight.x);
            float xMax = Mathf.Max(bottomLeft.x, topRight.x);
            float yMin = Mathf.Min(Screen.height - topLeft.y, Screen.height - topRight.y);
            float yMax = Mathf.Max(Screen.height - bottomLeft.y, Screen.height - topRight.y);
            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }

        /// <summary>
        /// Prefers the canvas scale factor. Otherwise it divides the on-screen width by the local
        /// width, with 0.5 as the minimum: a panel 400 units wide shown at 600 pixels gives 1.5. If
        /// neither is available, it returns 1.
        /// </summary>
        private static float GetUiScale(RectTransform area, InventoryGui gui, Rect screenRect)
        {
            Canvas canvas = gui.m_crafting != null ? gui.m_crafting.GetComponentInParent<Canvas>() : null;
            if (canvas != null && canvas.scaleFactor > 0f)
            {
                return canvas.scaleFactor;
            }

            if (area != null)
            {
                if (area.rect.width > 0f)
                {
                    return Mathf.Max(0.5f, screenRect.width / area.rect.width);
                }
            }

            return 1f;
        }

        private static void EnsureStyles(float scale)
        {
            // Example: scale 1.5 gives font sizes 27 and 21; scale 2 gives 36 and 28, which clamp
            // to 28 and 22. Each style is rebuilt only when its size changes.
            int buttonFontSize = Mathf.Clamp(Mathf.RoundToInt(18f * scale), 12, 28);
            int fieldFontSize = Mathf.Clamp(Mathf.RoundToInt(14f * scale), 11, 22);

            if (_buttonStyle == null || buttonFontSize != _buttonFontSize)
            {
                _buttonStyle = new GUIStyle(GUI.skin.button);
                _buttonStyle.alignment = TextAnchor.MiddleCenter;
                _buttonStyle.fontSize = buttonFontSize;
                _buttonStyle.padding = new RectOffset(1, 1, 1, 1);
                _buttonFontSize = buttonFontSize;
            }

            if (_fieldStyle == null || fieldFontSize != _fieldFontSize)
            {
                _fieldStyle = new GUIStyle(GUI.skin.textField);
                _fieldStyle.alignment = TextAnchor.MiddleLeft;
                _fieldStyle.fontSize = fieldFontSize;
                _fieldStyle.padding = new RectOffset(Mathf.RoundToInt(7f * scale), Mathf.RoundToInt(4f * scale), 1, 1);
                _fieldFontSize = fieldFontSize;
            }

            if (_searchIcon == null)
            {
                _searchIcon = CreateSearchIcon();
            }
        }

        private static void DrawSearchIcon(Rect buttonRect, float scale)
        {
            // The icon is 18 reference units square, centered on the button.
            float iconSize = 18f * scale;
            Rect iconRect = new Rect(
                buttonRect.center.x - iconSize * 0.5f,
                buttonRect.center.y - iconSize * 0.5f,
                iconSize,
                iconSize);
            GUI.DrawTexture(iconRect, _searchIcon, ScaleMode.ScaleToFit, true);
        }

        private static void DrawCloseMark(Rect buttonRect)
        {
            GUI.Label(buttonRect, "×", _buttonStyle);
        }

        /// <summary>
        /// Positions the toolbar after the rightmost tab, using the craft tab as the reference if
        /// it is active and the upgrade tab otherwise. It switches to a fallback row under the tabs
        /// when the space left after the button and its two gaps is under 72 scaled units. Example
        /// at scale 1: panelRight 800 and lastTabRight 700 leave 100 - 32 = 68, so the fallback row
        /// is used; with lastTabRight 690, 78 remains and the toolbar stays inline.
        /// </summary>
        private static bool TryGetToolbarRects(InventoryGui gui, out Rect buttonRect, out Rect fieldRect, out float scale)
        {
            buttonRect = new Rect();
            fieldRect = new Rect();
            scale = 1f;

            RectTransform panel = gui.m_crafting;
            RectTransform referenceTab = gui.m_tabCraft != null && gui.m_tabCraft.gameObject.activeInHierarchy
                ? gui.m_tabCraft.transform as RectTransform
                : gui.m_tabUpgrade != null ? gui.m_tabUpgrade.transform as RectTransform : null;
            if (panel == null || referenceTab == null || !referenceTab.gameObject.activeInHierarchy)
            {
                return false;
            }

            Rect panelRect = GetScreenRect(panel, gui);
            Rect referenceRect = GetScreenRect(referenceTab, gui);
            if (panelRect.width <= 0f || referenceRect.width <= 0f || referenceRect.height <= 0f)
            {
                return false;
            }

            scale = GetUiScale(panel, gui, panelRect);
            float horizontalGap = HorizontalGap * scale;
            float margin = PanelMargin * scale;
            // Button width and height are capped by the tab height, so the toolbar never grows
            // taller than the tabs.
            float toolbarButtonWidth = Mathf.Min(ButtonWidth * scale, referenceRect.height);
            float height = Mathf.Min(26f * scale, referenceRect.height);
            float panelRight = panelRect.xMax - margin;
            float lastTabRight = FindLastTabRight(gui, referenceRect, panelRect, scale);

            _usesFallbackRow = panelRight - lastTabRight - (toolbarButtonWidth + horizontalGap * 2f) < 72f * scale;
            if (_usesFallbackRow)
            {
                // The fallback row sits 2 scaled units below the tabs, with the button at the
                // right edge and the field spanning from the left margin up to the button.
                float fallbackY = referenceRect.yMax + 2f * scale;
                buttonRect = new Rect(panelRight - toolbarButtonWidth, fallbackY, toolbarButtonWidth, height);
                float fieldX = panelRect.xMin + margin;
                float fieldRight = buttonRect.xMin - horizontalGap;
                fieldRect = new Rect(fieldX, fallbackY, Mathf.Max(0f, fieldRight - fieldX), height);
            }
            else
            {
                // Inline, the toolbar is vertically centered on the reference tab.
                float y = referenceRect.center.y - height * 0.5f;
                buttonRect = new Rect(lastTabRight + horizontalGap, y, toolbarButtonWidth, height);
                float fieldX = buttonRect.xMax + horizontalGap;
                fieldRect = new Rect(fieldX, y, Mathf.Max(0f, panelRight - fieldX), height);
            }

            // A field with no width makes this return false, and Draw then hides the toolbar.
            return buttonRect.width > 0f && fieldRect.width > 0f;
        }

        /// <summary>
        /// Scans every active Selectable under the crafting panel and treats one as a tab in the
        /// same row if all of these hold: its center is within max(45% of the tab height, 5 scaled
        /// units) of the reference tab's center, it is at most 40% of the panel width, and it lies
        /// inside the panel with 2 scaled units of slack. Returns the largest right edge found,
        /// never less than the reference tab's.
        /// </summary>
        private static float FindLastTabRight(InventoryGui gui, Rect referenceTabRect, Rect panelRect, float scale)
        {
            float lastTabRight = referenceTabRect.xMax;
            float rowTolerance = Mathf.Max(referenceTabRect.height * 0.45f, 5f * scale);

            TabSelectables.Clear();
            gui.m_crafting.GetComponentsInChildren<Selectable>(true, TabSelectables);
            for (int selectableIndex = 0; selectableIndex < TabSelectables.Count; selectableIndex++)
            {
                Selectable selectable = TabSelectables[selectableIndex];
                if (selectable == null || !selectable.isActiveAndEnabled || !selectable.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (!(selectable.transform is RectTransform candidateTransform))
                {
                    continue;
                }

                Rect candidate = GetScreenRect(candidateTransform, gui);
                bool sameRow = candidate.width > 0f &&
                    candidate.height > 0f &&
                    Mathf.Abs(candidate.center.y - referenceTabRect.center.y) <= rowTolerance &&
                    candidate.width <= panelRect.width * 0.4f &&
                    candidate.xMin >= panelRect.xMin - 2f * scale &&
                    candidate.xMax <= panelRect.xMax + 2f * scale;
                if (sameRow)
                {
                    lastTabRight = Mathf.Max(lastTabRight, candidate.xMax);
                }
            }

            return lastTabRight;
        }

        private static Texture2D CreateSearchIcon()
        {
            const int size = 32;
            // Transparent pixels are white with zero alpha, so bilinear filtering blends edges
            // toward white rather than toward black.
            Color32 transparent = new Color32(255, 255, 255, 0);
            Color32 white = new Color32(255, 255, 255, 255);
            Color32[] pixels = new Color32[size * size];
            for (int index = 0; index < pixels.Length; index++)
            {
                pixels[index] = transparent;
            }

            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float dx = x - 12f;
                    float dy = y - 13f;
                    // Ring of radius 8 around (12,13), drawn where a pixel's distance from the
                    // center is within 1.7 of that radius.
                    bool circle = Mathf.Abs(Mathf.Sqrt(dx * dx + dy * dy) - 8f) <= 1.7f;
                    Vector2 point = new Vector2(x, y);
                    Vector2 handleStart = new Vector2(18.5f, 19.5f);
                    Vector2 handleEnd = new Vector2(27.5f, 28.5f);
                    Vector2 handle = handleEnd - handleStart;
                    float handleLengthSquared = handle.sqrMagnitude;
                    // Projects the pixel onto the handle segment and clamps t to 0..1, so
                    // distances are measured to the segment and not to the infinite line.
                    float t = Mathf.Clamp01(Vector2.Dot(point - handleStart, handle) / handleLengthSquared);
                    float handleDistance = Vector2.Distance(point, handleStart + handle * t);
                    bool stick = handleDistance <= 1.8f;
                    if (circle || stick)
                    {
                        pixels[y * size + x] = white;
                    }
                }
            }

            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.name = "SearchOnProduction.SearchIcon";
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.SetPixels32(pixels);
            // No mipmaps are regenerated, and the CPU-side pixel copy is released after upload.
            texture.Apply(false, true);
            return texture;
        }

        /// <summary>
        /// Looks up UpdateCraftingPanel(bool) once and caches it, then invokes it with false. The
        /// in-progress flag makes nested calls return early. A missing method or any exception
        /// thrown by the call produces at most one warning.
        /// </summary>
        private static void RefreshRecipeList(InventoryGui gui)
        {
            if (gui == null || _refreshInProgress)
            {
                return;
            }

            if (_updateCraftingPanelMethod == null)
            {
                _updateCraftingPanelMethod = AccessTools.Method(
                    typeof(InventoryGui),
                    "UpdateCraftingPanel",
                    new[] { typeof(bool) });
            }

            if (_updateCraftingPanelMethod == null)
            {
                WarnRefreshFailure("InventoryGui.UpdateCraftingPanel(Boolean) was not found.");
                return;
            }

            try
            {
                _refreshInProgress = true;
                _updateCraftingPanelMethod.Invoke(gui, new object[] { false });
            }
            catch (Exception exception)
            {
                // GetBaseException unwraps the TargetInvocationException from Invoke down to the
                // innermost exception.
                WarnRefreshFailure(exception.GetBaseException().Message);
            }
            finally
            {
                _refreshInProgress = false;
            }
        }

        private static void WarnRefreshFailure(string reason)
        {
            // The warning is written at most once per process; later failures are ignored.
            if (_warnedRefreshFailure)
            {
                return;
            }

            _warnedRefreshFailure = true;
            if (SearchOnProductionPlugin.Instance != null)
            {
                SearchOnProductionPlugin.Log.LogWarning("Could not refresh the crafting list: " + reason);
            }
        }
    }
}
