using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Common.Controls;

namespace NorviTor.Classes
{
    // Класс для работы с виртуальной клавиатурой (тип - "VirtualKeyboardType")
    public class VirtualKeyboard
    {
        #region Class Fields

        private Pen _penBtnBorder;                  // Карандаш для прорисовки границ кнопок
        private Brush _brushBtnFill;                // Кисть для заливки кнопок
        private Brush _brushBtnFillSelect;          // Кисть для заливки кнопок при их выборе
        private Brush _brushBtnLettersEnabled;      // Кисть для прорисовки букв
        private Brush _brushBtnLettersDisabled;     // Кисть для прорисовки букв в выключенной клавиатуре
        private Brush _brushBtnLettersSelect;       // Кисть для прорисовки букв выбранной обычной кнопки
        private Brush _brushBtnLargeLetters;        // Кисть для прорисовки крупных букв
        private Brush _brushBtnFillLarge;           // Кисть для заливки задней части
        private Brush _brushBackground;             // Кисть для прорисовки фона
        private Font _letterFont;                   // Шрифт букв на кнопках клавиатуры
        private Font _letterLargeFont;              // Шрифт крупных букв ("эхо")

        private readonly Bitmap _drawBuffer;        // Буфер для устранения выделения

        /// <summary>
        /// Тип кнопки клавиатуры
        /// </summary>
        private enum ButtonType
        {
            /// <summary>
            /// Regular emits its Letter, CapsLock toggles case, and Special cycles the layout.
            /// </summary>
            Regular = 0,
            CapsLock = 1,
            Special = 2
        }

        /// <summary>
        /// Тип набора символов клавиатуры
        /// </summary>
        private enum CharsType
        {
            Russian = 0,
            English = 1,
            Digits = 2,
            Symbols = 3
        }

        /// <summary>
        /// Выделяет положение кнопки клавиатуры
        /// </summary>
        private sealed class ButtonInfo
        {
            /// <summary>
            /// Символ кнопки
            /// </summary>
            public string Letter { get; set; }

            /// <summary>
            /// Текст, отрисовываемый на кнопке
            /// </summary>
            public string DrawText { get; set; }

            /// <summary>
            /// Координаты надписи (в пределах клавиши)
            /// </summary>
            public int LetterX { get; set; }
            
            /// <summary>
            /// Координаты надписи (в пределах клавиши)
            /// </summary>
            public int LetterY { get; set; }

            /// <summary>
            /// Координаты крупной надписи
            /// </summary>
            public int LetterLargeX { get; set; }

            /// <summary>
            /// Координаты крупной надписи
            /// </summary>
            public int LetterLargeY { get; set; }

            /// <summary>
            /// Центр кнопки
            /// </summary>
            public int CenterX { get; set; }

            /// <summary>
            /// Центр кнопки
            /// </summary>
            public int CenterY { get; set; }

            /// <summary>
            /// Положение клавиши
            /// </summary>
            public Rectangle Rect { get; set; }

            /// <summary>
            /// Положение крупной надписи ("эхо")
            /// </summary>
            public Rectangle LargeRect { get; set; }

            /// <summary>
            /// Тип кнопки
            /// </summary>
            public ButtonType ButtonType { get; set; }

            /// <summary>
            /// Признак необходимости отображения надписи крупными буквами
            /// </summary>
            public bool ShowEcho { get; set; }
        }

        private List<ButtonInfo> _russianButtons;
        private List<ButtonInfo> _englishButtons;
        
        private List<ButtonInfo> _symbolButtons;                    // Кнопки, которые определяют специальный (символьный) тип

        private List<ButtonInfo> _digitButtons;                     // Кнопки, которые определяют числовую клавиатуру

        #endregion

        #region Class Methods
        
        // Перечень специальных кнопок, одинаковый для русского и английского алфавитов
        private static string[] SPEC_CHARS = new string[] { " ", "\b", String.Empty, String.Empty };

		// Текст специальных кнопок, одинаковых для русского и английского алфавитов
		private static string[] RUS_SPEC_TEXT = new string[] { "___", "<", "абв", "rus" };
        /// <summary>
        /// The special-key loop runs RUS_SPEC_TEXT.Length times and indexes this array,
        /// SYMBOL_SPEC_TEXT, SPEC_CHARS and SPEC_BTN_TYPES with the same i, so each needs at least
        /// that many entries. Slot 2 is the caps key and slot 3 the layout-cycle key.
        /// </summary>
        private static string[] ENG_SPEC_TEXT = new string[] { "___", "<", "abc", "eng" };
        /// <summary>
        /// Slot 2 is empty because the caps key does nothing in Symbols mode.
        /// </summary>
        private static string[] SYMBOL_SPEC_TEXT = new string[] { "___", "<", String.Empty, "123" };

		// Типы специальных кнопок, одинаковых для русского и английского алфавитов
		private static ButtonType[] SPEC_BTN_TYPES = new ButtonType[]
            {
                ButtonType.Regular,
                ButtonType.Regular,
                ButtonType.CapsLock,
                ButtonType.Special,
                ButtonType.Special
            };

        // Список русских букв
        private static string[] RUS_CHARS = new string[]
		{
			 "АБВГДЕЁЖ",
			 "ЗИЙКЛМНО",
			 "ПРСТУФХЦ",
			 "ЧШЩЬЪЫЭЮЯ"
		};

    	// Перечень англ. букв
        private static string[] ENG_CHARS = new string[]
            {
                "ABCDEFGH",
                "IJKLMNOP",
                "QRSTUVWX",
                "YZ"
            };

        // Перечень символов
        private static string[] SYMBOL_CHARS = new string[]
            {
                "[]{}<>,:",
                "/\\|=+_#%",
                "-12345",
                "67890."
            };

        // Перечень символов
        private static string[] DIGIT_CHARS = new string[]
            {
                "-12345",
                ".67890"
            };
        /// <summary>
        /// Row 0 holds five keys so backspace can take the sixth slot beside "5"; row 1 holds six.
        /// </summary>
        private static string[] UDIGIT_CHARS_HOR = new string[]
            {
                "12345",
                "67890."
            };
        /// <summary>
        /// There are two columns. The last row holds only ".", so backspace fills its second
        /// column.
        /// </summary>
        private static string[] UDIGIT_CHARS_VERT = new string[]
            {
                "12",
                "34",
                "56",
                "78",
                "90",
                "."
            };


        // Обработанные координаты специальных кнопок
        private int SPEC_BTN_X;
        private int SPEC_BTN_Y;
        private int SPEC_BTN_WIDTH;
        private int SPEC_BTN_HEIGHT;
        private int SPEC_BTN_X_INDENT;
        
        // Обработанные координаты всех остальных кнопок
        private int BTN_X;
        private int BTN_Y;
        private int BTN_WIDTH;
        private int BTN_HEIGHT;
        private int BTN_X_INDENT;
        private int BTN_Y_INDENT;
        private int BTN_ECHO_INDENT;

		// текущий список кнопок
        private List<ButtonInfo> _activeList;        

		// тип виртуальной клавиатуры
        private CharsType _charsType = CharsType.Russian;

		// признак верхнего/нижнего регистра
        private bool _capsLock = false;

		// контейнер, на котором отображается клавиатура
        private readonly Control _container;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="container">Контейнер, на котором отображается клавиатура</param>
        /// <param name="keyboardType">Тип виртуальной клавиатуры</param>
        public VirtualKeyboard(Control container, VirtualKeyboardType keyboardType)
		{
			#region Init Fields

            // Sizes are design units passed through ScaleX and ScaleY. The numeric init methods
            // overwrite some of the BTN_ values afterwards.
            using (Graphics g = container.CreateGraphics())
            {
                SPEC_BTN_X = g.ScaleX(5);
                SPEC_BTN_Y = g.ScaleY(5);
                SPEC_BTN_WIDTH = g.ScaleX(55);
                SPEC_BTN_HEIGHT = g.ScaleY(25);
                SPEC_BTN_X_INDENT = g.ScaleX(3);

                BTN_X = SPEC_BTN_X;
                // Letter rows start 30 units below the 25-unit special row, leaving a 5-unit gap
                // (5 + 30 = 35 before scaling).
                BTN_Y = SPEC_BTN_Y + g.ScaleY(30);
                BTN_WIDTH = g.ScaleX(20);
                BTN_HEIGHT = g.ScaleY(35);
                BTN_X_INDENT = g.ScaleX(10);
                // Rows touch vertically; the vertical pad's backspace position assumes this.
                BTN_Y_INDENT = 0;
                BTN_ECHO_INDENT = g.ScaleY(10);
            }

		    #endregion

            Enabled = true;

            _container = container;
			// The buffer is sized once from the container's size at this point. DrawKeyboard
			// clears only this area, and ReDraw copies only this area.
			_drawBuffer = new Bitmap(_container.Width, _container.Height);

			_container.Paint += OnPaint;
			_container.MouseUp += OnMouseUp;
			_container.MouseDown += OnMouseDown;
			_container.Disposed += OnContainerDisposed;

			// This must run after _container is set, because it reads its BackColor. It must also
			// run before the layout is built, because CreateButtonInfo measures text with both
			// fonts.
			InitGraphic();

            // Any other value leaves _activeList null, while the paint and mouse handlers iterate
            // over it.
            switch (keyboardType)
            {
                case VirtualKeyboardType.Full:
			        InitFullKeyboard();
                    break;
                case VirtualKeyboardType.UNumeric:
                    InitUNumericHorizontalKeyboard(UDIGIT_CHARS_HOR);
                    break;
                case VirtualKeyboardType.UNumericVertical:
                    InitUNumericVerticalKeyboard(UDIGIT_CHARS_VERT);
                    break;
            }
		}
        
        /// <summary>
        /// Создает горизонтальную числовую клавиатуру
        /// </summary>
        /// <param name="chars"></param>
        private void InitUNumericHorizontalKeyboard(string[] chars)
        {
            using (Graphics g = _container.CreateGraphics())
            {
                // BTN_X keeps SPEC_BTN_X from the constructor, and the pad starts at the
                // container's top edge.
                BTN_Y = 0;
                BTN_WIDTH = g.ScaleX(30);
                BTN_X_INDENT = g.ScaleX(10);
                BTN_HEIGHT = g.ScaleY(25);
            }

            _digitButtons = new List<ButtonInfo>();
            _activeList = _digitButtons;

            using (Graphics g = _container.CreateGraphics())
            {
                FillButtonsList(g, _digitButtons, chars, false);

                // Кнопка удаления последнего символа
                Rectangle rect = new Rectangle(BTN_X + 5*BTN_WIDTH + 5*BTN_X_INDENT, BTN_Y, BTN_WIDTH, BTN_HEIGHT);
                // Backspace takes column 5 of row 0, just right of "5". Before scaling, x = 5 +
                // 5*30 + 5*10 = 205.
                var info = CreateButtonInfo(g, rect, ButtonType.Regular, false, "<", "\b");
                _digitButtons.Add(info);
            }
        }

        /// <summary>
        /// Создает вертикальную числовую клавиатуру
        /// </summary>
        /// <param name="chars"></param>
        private void InitUNumericVerticalKeyboard(string[] chars)
        {
            using (Graphics g = _container.CreateGraphics())
            {
                BTN_X = g.ScaleX(2);
                BTN_Y = g.ScaleY(2);
                BTN_WIDTH = g.ScaleX(25);
                BTN_X_INDENT = g.ScaleX(8);
                BTN_HEIGHT = g.ScaleY(25);
            }

            _digitButtons = new List<ButtonInfo>();
            _activeList = _digitButtons;

            using (Graphics g = _container.CreateGraphics())
            {
                FillButtonsList(g, _digitButtons, chars, false);

                // Кнопка удаления последнего символа
                Rectangle rect = new Rectangle(BTN_X + BTN_WIDTH + BTN_X_INDENT, 
                                               BTN_Y + BTN_HEIGHT * 5, BTN_WIDTH, BTN_HEIGHT);
                // Backspace takes column 1 of row 5, beside ".". Before scaling, y = 2 + 5*25 =
                // 127. No Y indent is added because BTN_Y_INDENT is 0.
                var info = CreateButtonInfo(g, rect, ButtonType.Regular, false, "<", "\b");
                _digitButtons.Add(info);
            }
        }

        /// <summary>
        /// Создает "полную" клавиатуру (с английским и русским алфавитом)
        /// </summary>
        private void InitFullKeyboard()
        {
            _russianButtons = new List<ButtonInfo>();
            _englishButtons = new List<ButtonInfo>();
            _symbolButtons = new List<ButtonInfo>();
            
            // Russian is the starting layout, matching the initial value of _charsType.
            _activeList = _russianButtons;

            using (Graphics g = Graphics.FromImage(_drawBuffer))
            {
                // Вывод специальных кнопок ("rus/abc" и "<--")
                for (int i = 0; i < RUS_SPEC_TEXT.Length; i++)
                {
                    // All three layouts share this rectangle, so the special keys stay put when
                    // the layout changes. Before scaling, x steps by 55 + 3: 5, 63, 121, 179.
                    Rectangle rect = new Rectangle(SPEC_BTN_X + i * SPEC_BTN_WIDTH + i * SPEC_BTN_X_INDENT, SPEC_BTN_Y,
                                                   SPEC_BTN_WIDTH, SPEC_BTN_HEIGHT);

                    var infoRus = CreateButtonInfo(g, rect, SPEC_BTN_TYPES[i], false, RUS_SPEC_TEXT[i], SPEC_CHARS[i]);
                    _russianButtons.Add(infoRus);
                    
                    var infoEng = CreateButtonInfo(g, rect, SPEC_BTN_TYPES[i], false, ENG_SPEC_TEXT[i], SPEC_CHARS[i]);
                    _englishButtons.Add(infoEng);

                    var infoSymb = CreateButtonInfo(g, rect, SPEC_BTN_TYPES[i], false, SYMBOL_SPEC_TEXT[i], SPEC_CHARS[i]);
                    _symbolButtons.Add(infoSymb);
                }
                
                FillRusButtonsList(g, _russianButtons, RUS_CHARS, true);
                FillButtonsList(g, _englishButtons, ENG_CHARS, true);
                FillButtonsList(g, _symbolButtons, SYMBOL_CHARS, true);
            }
        }

        /// <summary>
        /// Инициализация графики (карандашей, кистей, шрифтов и пр.
        /// </summary>
        private void InitGraphic()
        {
            _penBtnBorder = new Pen(Color.Black);
            _brushBtnFill = new SolidBrush(Color.FromArgb(255, 255, 192));
            _brushBtnFillSelect = new SolidBrush(Color.LightBlue);
            _brushBtnFillLarge = new SolidBrush(Color.White);
            _brushBtnLettersEnabled = new SolidBrush(Color.Black);
            _brushBtnLettersDisabled = new SolidBrush(Color.Silver);
            _brushBtnLettersSelect = new SolidBrush(Color.White);
            _brushBtnLargeLetters = new SolidBrush(Color.Blue);
            _brushBackground = new SolidBrush(_container.BackColor);
            _letterFont = new Font(FontFamily.GenericSansSerif, 13, FontStyle.Regular);
            _letterLargeFont = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
        }
        
        /// <summary>
        /// Заполняет список кнопок для английского или символьного алфавита
        /// </summary>
        /// <param name="g">Графический контекст</param>
        /// <param name="list">Собственно список кнопок</param>
        /// <param name="chars">Массив символов</param>
        /// <param name="showEcho">Признак необходимости отображения символов крупными буквами</param>
        private void FillButtonsList(Graphics g, List<ButtonInfo> list, IList<string> chars, bool showEcho)
        {
            // Keys sit on a fixed pitch of BTN_WIDTH + BTN_X_INDENT by BTN_HEIGHT + BTN_Y_INDENT,
            // and short rows such as "YZ" just end early. Each char is both the label and the
            // emitted letter.
            for (int y = 0; y < chars.Count; y++)
            {
                for (int x = 0; x < chars[y].Length; x++)
                {
                    Rectangle rect = new Rectangle(BTN_X + x * BTN_WIDTH + x * BTN_X_INDENT,
                                                   BTN_Y + y * BTN_HEIGHT + y * BTN_Y_INDENT, BTN_WIDTH, BTN_HEIGHT);
                    var info = CreateButtonInfo(g, rect, ButtonType.Regular, showEcho, chars[y][x].ToString(),
                                                chars[y][x].ToString());
                    list.Add(info);
                }
            }
        }

    	/// <summary>
        /// Заполняет список кнопок для русского алфавитa
        /// </summary>
        /// <param name="g">Графический контекст</param>
        /// <param name="list">Собственно список кнопок</param>
        /// <param name="chars">Массив символов</param>
        /// <param name="showEcho">Признак необходимости отображения символов крупными буквами</param>
        private void FillRusButtonsList(Graphics g, List<ButtonInfo> list, IList<string> chars, bool showEcho)
        {
            // This uses the same grid as FillButtonsList except for the last row, which holds nine
            // keys instead of eight.
            for (int y = 0; y < chars.Count; y++)
            {
                for (int x = 0; x < chars[y].Length; x++)
                {
                    Rectangle rect = Rectangle.Empty;

                    // отдельно рассчитаем координаты кнопок последней строки русского алфавита
                    if (y + 1 == chars.Count)
                    {
                        if (x + 1 == chars[y].Length)
                        {
                            // Last-row gaps shrink by 4 units and the ninth key moves right by 2,
                            // so its right edge matches the eight-key rows. Before scaling, 8*20 +
                            // 8*6 + 2 + 20 = 230, the same as 7*30 + 20 in a full row.
                            rect = new Rectangle(BTN_X + x*BTN_WIDTH + x*(BTN_X_INDENT - g.ScaleX(4)) + g.ScaleX(2),
                                                 BTN_Y + y*BTN_HEIGHT + y*BTN_Y_INDENT, BTN_WIDTH, BTN_HEIGHT);
                        }
                        else
                        {
                            rect = new Rectangle(BTN_X + x*BTN_WIDTH + x*(BTN_X_INDENT - g.ScaleX(4)),
                                                 BTN_Y + y*BTN_HEIGHT + y*BTN_Y_INDENT, BTN_WIDTH, BTN_HEIGHT);
                        }
                    }
                    else
                    {
                        rect = new Rectangle(BTN_X + x*BTN_WIDTH + x*BTN_X_INDENT, BTN_Y + y*BTN_HEIGHT + y*BTN_Y_INDENT,
                                             BTN_WIDTH, BTN_HEIGHT);
                    }

                    var info = CreateButtonInfo(g, rect, ButtonType.Regular, showEcho, chars[y][x].ToString(), chars[y][x].ToString());
                    list.Add(info);
                }
            }
        }



        /// <summary>
        /// Создает информацию о кнопке
        /// </summary>
        /// <param name="g">Графический контекст</param>
        /// <param name="rect">Геометрия кнопки</param>
        /// <param name="buttonType">Тип кнопки</param>
        /// <param name="showEcho">Требуется ли отображать кнопку крупным шрифтом</param>
        /// <param name="drawText">Текст, отображаемый на кнопке</param>
        /// <param name="letter">Выдаваемый символ при нажатии на кнопку</param>
        /// <returns>Структура с информацией о кнопке</returns>
        private ButtonInfo CreateButtonInfo(Graphics g, Rectangle rect, ButtonType buttonType,
            bool showEcho, string drawText, string letter)
        {
            var buttonInfo = new ButtonInfo();

            // The label is centred using the key font. A key at x 5 with width 20 gives centerX 15
            // (integer division), so a 10-px label starts at 10.
            SizeF letterSize = g.MeasureString(drawText, _letterFont);

            int centerX = rect.X + rect.Width / 2;
            int centerY = rect.Y + rect.Height / 2;

            // подсчитаем начало надписи
            int x = (int) (centerX - letterSize.Width / 2);
            int y = (int) (centerY - letterSize.Height / 2);

            // надпись контрольной буквы
            letterSize = g.MeasureString(drawText, _letterLargeFont);
            // The echo is centred on the same key centre but measured with the larger font.
            int xl = (int)(centerX - letterSize.Width / 2);

            // The echo box has the key's width and sits above the key by the echo text height plus
            // BTN_ECHO_INDENT. For a key at y 35 with a 24-px echo and indent 10, its top is 35 -
            // 24 - 10 = 1.
            Rectangle larger = new Rectangle(rect.X,
                (int)(rect.Top - letterSize.Height - BTN_ECHO_INDENT), rect.Width, (int)letterSize.Height);


            // проинициализируем структуру
            buttonInfo.ButtonType = buttonType;
            buttonInfo.DrawText = drawText;
            buttonInfo.Letter = letter;
            buttonInfo.Rect = rect;
            buttonInfo.CenterX = centerX;
            buttonInfo.CenterY = centerY;
            buttonInfo.LetterX = x;
            buttonInfo.LetterY = y;
            buttonInfo.LetterLargeX = xl;
            buttonInfo.LetterLargeY = larger.Y;
            buttonInfo.LargeRect = larger;
            buttonInfo.ShowEcho = showEcho;


            return buttonInfo;
        }

        /// <summary>
        /// Переключает полную виртуальную клавиатуру между русским, английским и символьным режимом
        /// </summary>
        private void ToggleKeyboardType()
        {
            // The cycle runs Russian, English, Symbols, then back to Russian; Digits is never
            // reached here. Only the full keyboard has Special keys that lead here.
            switch (_charsType)
            {
                case CharsType.Russian:
                    _charsType = CharsType.English;
                    _activeList = _englishButtons;
                    break;
                case CharsType.English:
                    _charsType = CharsType.Symbols;
                    _activeList = _symbolButtons;
                    break;
                case CharsType.Symbols:
                    _charsType = CharsType.Russian;
                    _activeList = _russianButtons;
                    break;
            }
        }

        /// <summary>
        /// Only the full keyboard fills the three layout lists; on a numeric pad this sets
        /// _activeList to null. Caps state is kept across the switch. While disabled the call is
        /// ignored and nothing is redrawn.
        /// </summary>
        public void ChangeKeyboardType(bool isSymbolType, bool isEnglDef)
        {
            if (!Enabled)
                return;

            if (isSymbolType)
            {
                _charsType = CharsType.Symbols;
                _activeList = _symbolButtons;
            }
            else
            {
                if (isEnglDef)
                {
                    _charsType = CharsType.English;
                    _activeList = _englishButtons;
                }
                else
                {
                    _charsType = CharsType.Russian;
                    _activeList = _russianButtons;
                }
            }

            ReDraw();
        }

        /// <summary>
        /// Отрисовывает клавиатуру
        /// </summary>
        /// <param name="g">Графический контекст</param>
        private void DrawKeyboard(Graphics g)
        {
            // The whole buffer-sized area is cleared so highlights and echo boxes left by a press
            // are wiped.
            g.FillRectangle(_brushBackground, 0, 0, _drawBuffer.Width, _drawBuffer.Height);

            for (int i = 0; i < _activeList.Count; i++)
            {
                ButtonInfo buttonInfo = _activeList[i];

                g.FillRectangle(_brushBtnFill, buttonInfo.Rect);
                g.DrawRectangle(_penBtnBorder, buttonInfo.Rect);

                // Caps also changes special labels, so "rus" shows as "RUS". Digits and symbols
                // are unaffected by ToUpper and ToLower.
                string letter = _capsLock
                                    ? buttonInfo.DrawText.ToUpper()
                                    : buttonInfo.DrawText.ToLower();

                // A disabled keyboard is still drawn, only with grey labels.
                g.DrawString(letter, _letterFont, Enabled ? _brushBtnLettersEnabled : _brushBtnLettersDisabled,
                             buttonInfo.LetterX, buttonInfo.LetterY);
            }
        }
        
        /// <summary>
        /// Перерисовка клавиатуры
        /// </summary>
        private void ReDraw()
        {
            {
                // The keyboard is drawn into the buffer first and then copied in one DrawImage, so
                // the container never shows a half-drawn keyboard.
                using (Graphics g = Graphics.FromImage(_drawBuffer))
                {
                    DrawKeyboard(g);
                }
            }

            using (Graphics g = _container.CreateGraphics())
            {
                g.DrawImage(_drawBuffer, 0, 0);
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Событие - кнопка нажата (аргумент - код нажатого символа)
        /// </summary>
        public event EventHandler<ButtonClickedArgs> OnButtonClicked = delegate { };

        /// <summary>
        /// Обработчик события перерисовки контейнера
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Paint draws straight onto the supplied Graphics, not through the buffer.
            DrawKeyboard(e.Graphics);
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку мыши по контейнеру
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Presses are ignored while disabled, but the MouseUp redraw still runs.
            if (!Enabled)
                return;

            using (Graphics g = _container.CreateGraphics())
            {
                for (int i = 0; i < _activeList.Count; i++)
                {
                    ButtonInfo buttonInfo = _activeList[i];

                    if (buttonInfo.Rect.Contains(e.X, e.Y))
                    {
                        // The highlight and echo are drawn straight onto the container. They stay
                        // until the MouseUp redraw repaints from the buffer.
                        g.FillRectangle(_brushBtnFillSelect, buttonInfo.Rect);
                        g.DrawString(buttonInfo.DrawText, _letterFont, _brushBtnLettersSelect, buttonInfo.LetterX,
                                     buttonInfo.LetterY);

                        if (buttonInfo.ShowEcho)
                        {
                            g.FillRectangle(_brushBtnFillLarge, buttonInfo.LargeRect);
                            g.DrawString(buttonInfo.DrawText, _letterLargeFont, _brushBtnLargeLetters,
                                         buttonInfo.LetterLargeX, buttonInfo.LetterLargeY);
                        }

                        switch (buttonInfo.ButtonType)
                        {
                            case ButtonType.Regular:
                                {
                                    // Only Regular keys read Letter, so the empty Letter of the
                                    // caps and layout keys is never indexed. " " and "\b" pass
                                    // through case conversion unchanged.
                                    string letter = _capsLock ? buttonInfo.Letter.ToUpper() : buttonInfo.Letter.ToLower();

                                    if (letter == ".")
                                    {
                                        // The "." key is sent as the current culture's number
                                        // decimal separator. letter[0] sends only that separator's
                                        // first char.
                                        letter = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                                    }

                                    OnButtonClicked(this, new ButtonClickedArgs {Letter = letter[0]});
                                }

                                break;
                            case ButtonType.CapsLock:
                                // Caps is ignored in Symbols mode, matching that layout's empty
                                // caps label.
                                if (_charsType == CharsType.Russian || _charsType == CharsType.English)
                                {
                                    _capsLock = !_capsLock;
                                }
                                break;
                            case ButtonType.Special:
                                // Nothing is redrawn here; the new layout appears on MouseUp.
                                ToggleKeyboardType();
                                break;
                        }

                        // The loop stops at the first key containing the point, so one press
                        // yields at most one key.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Признак доступности клавиатуры
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Обработчик события отпускания кнопки мыши
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // This repaints the current layout from the buffer. That wipes the press highlight and
            // echo and shows any caps or layout change made on MouseDown.
            ReDraw();
        }

        /// <summary>
        /// The buffer, pens, brushes and fonts are released together with the container.
        /// </summary>
        private void OnContainerDisposed(object sender, EventArgs e)
        {
            _drawBuffer.Dispose();
            _penBtnBorder.Dispose();
            _brushBtnFill.Dispose();
            _brushBtnFillSelect.Dispose();
            _brushBtnLettersEnabled.Dispose();
            _brushBtnLettersDisabled.Dispose();
            _brushBtnLettersSelect.Dispose();
            _brushBtnLargeLetters.Dispose();
            _brushBtnFillLarge.Dispose();
            _brushBackground.Dispose();
            _letterFont.Dispose();
            _letterLargeFont.Dispose();
        }

        #endregion
    }
}
