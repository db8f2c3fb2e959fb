// The "gameboard2" scene: the battleboard, its controllers, the scrollers of each place and the card prefab,
// the input modes with what a click on a card does in each state, the popups and the zoom panels, the tutorial.
using com.belvaro;
using qualenia.cardsystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.MainMenu;

namespace Host {
    /// <summary>
    /// Builds the board scene entirely in code: Register hands Build to the engine under a scene
    /// name, and Build creates the objects and wires fields and button callbacks between them, with
    /// AddMenu and AddOnline adding the menu and network parts at the end.
    /// </summary>
    public static class Gameboard {
        /// <summary>
        /// One scroller per entry, created in this order under CardSystem and named by the first
        /// item; scrollerInfos gets the same index order. Later lookups use these names
        /// ("MissionsScroller", "OppMissionsScroller", "Player.Discard"), so renaming an entry
        /// means renaming those lookups. A location appears twice, told apart by Local and Remote;
        /// shared rows use Any.
        /// </summary>
        static readonly (string name, CardLoc loc, SrScrollerPlayer player)[] Places = {
            ("HandScroller", CardLoc.Hand, SrScrollerPlayer.Local),
            ("PlayedScroller", CardLoc.Played, SrScrollerPlayer.Local),
            ("BasesScroller", CardLoc.Base, SrScrollerPlayer.Local),
            ("Player.Discard", CardLoc.Discard, SrScrollerPlayer.Local),
            ("DeckScroller", CardLoc.Deck, SrScrollerPlayer.Local),
            ("MissionsScroller", CardLoc.Missions, SrScrollerPlayer.Local),
            ("OppHandScroller", CardLoc.Hand, SrScrollerPlayer.Remote),
            ("OppPlayedScroller", CardLoc.Played, SrScrollerPlayer.Remote),
            ("OppBasesScroller", CardLoc.Base, SrScrollerPlayer.Remote),
            ("OppDiscardScroller", CardLoc.Discard, SrScrollerPlayer.Remote),
            ("OppDeckScroller", CardLoc.Deck, SrScrollerPlayer.Remote),
            ("OppMissionsScroller", CardLoc.Missions, SrScrollerPlayer.Remote),
            ("CenterRow", CardLoc.CenterRow, SrScrollerPlayer.Any),
            ("ExplorerRow", CardLoc.ExplorerRow, SrScrollerPlayer.Any),
            ("MainDeckScroller", CardLoc.MainDeck, SrScrollerPlayer.Any),
        };

        public static void Register() {
            // Only registers Build as the scene's builder; nothing is built here.
            Engine.RegisterScene("gameboard2", Build);
        }

        static Text Label(GameObject parent, string name) {
            return Child(parent, name).AddComponent<Text>();
        }

        // a state of an input mode: a click on a card in that state calls left, a right click calls right;
        // the cards the player acts on in their turn glow
        static T State<T>(QualeniaInputMode mode, string state, UnityAction<GameObject> left, UnityAction<GameObject> right = null) where T : ClickHandler {
            // The state's name becomes the child's name. Only an exact SrClickHandler gets
            // SRInputAssignment; any other handler type, subclasses included, gets
            // QualeniaInputAssignment.
            var holder = Child(mode.gameObject, state);
            if (typeof(T) == typeof(SrClickHandler)) {
                holder.AddComponent<SRInputAssignment>();
            } else {
                holder.AddComponent<QualeniaInputAssignment>();
            }
            var click = holder.AddComponent<T>();
            if (left != null) {
                click.leftClick.AddListener(left);
            }
            if (right != null) {
                click.rightClick.AddListener(right);
                // The flag is set only together with a right-click listener; states given no right
                // action leave it at the component's default.
                click.handlesRightClick = true;
            }
            return click;
        }

        /// <summary>
        /// Shared by the card prefab and the three choice cards, so each carries the same
        /// CardScript, renderer, collider, event trigger and glow holder.
        /// </summary>
        static GameObject Card(string name) {
            var card = new GameObject(name);
            var cs = card.AddComponent<CardScript>();
            cs.cardRenderer = card.AddComponent<MeshRenderer>();
            card.AddComponent<Collider>();
            card.AddComponent<FlexEventTrigger>();
            // The glow holder is a child with a PrefabManager that CardScript reaches as
            // GlowHolder.
            cs.GlowHolder = Child(card, "GlowHolder").AddComponent<PrefabManager>();
            return card;
        }

        /// <summary>
        /// Called four times: ship and base panels for the zoom handler and for the choice buttons.
        /// The panel's buttons come from the shared button prefab through its PrefabManager; close
        /// runs on the Close button.
        /// </summary>
        static ZoomPanelManager ZoomPanel(GameObject parent, string name, GameObject buttonPrefab, UnityAction close) {
            var panel = Child(parent, name, false).AddComponent<ZoomPanelManager>();
            panel.cardImage = Child(panel.gameObject, "CardImage").AddComponent<RawImage>();
            panel.buttonPrefab = Child(panel.gameObject, "Buttons").AddComponent<PrefabManager>();
            panel.buttonPrefab.prefab = buttonPrefab;
            Button(panel.gameObject, "Close", close);
            return panel;
        }

        // a menu over a card, with the card zoomed and the action its button names
        static T Menu<T>(GameObject modes, string name, ZoomCardHandler zoom, string action) where T : CardMenuInput {
            // Only the common parts: callers add the action button afterwards, Play for the hand
            // menu, or Acquire with a cost line for the trade row.
            var menu = Child(modes, name, false).AddComponent<T>();
            // Menu is a child object that holds the text, the card image and the buttons.
            menu.menu = Child(menu.gameObject, "Menu");
            menu.zoomHandler = zoom;
            menu.textPrefix = action;
            menu.fadeColor = Color.gray;
            menu.text = Child(menu.menu, "Text").AddComponent<TextSetter>();
            menu.text.unityText = menu.text.gameObject.AddComponent<Text>();
            // the card shown by the menu, faded in: each menu's own
            menu.uiImage = Child(menu.menu, "CardImage").AddComponent<GameCardUiImage>();
            menu.fadeScript = menu.uiImage.gameObject.AddComponent<CanvasGroupFadeScript>();
            Button(menu.menu, "Zoom", menu.ZoomTarget);
            Button(menu.menu, "Close", menu.PopInputMode);
            return menu;
        }

        /// <summary>
        /// Order matters here: the scrollers must exist before GetScroller looks them up by name,
        /// the select mode before the tutorial takes it, and the network wait mode before AddOnline
        /// receives it.
        /// </summary>
        static void Build() {
            var root = new GameObject("AppUi");
            var ui = root.AddComponent<AppUi>();
            root.AddComponent<QualeniaAnimController>();
            root.AddComponent<AiGameController>();
            // pass and play: after the board turns to the next player, the controller takes that player's input
            var passPlay = root.AddComponent<PassAndPlayGameController>();
            passPlay.PostEndTurnEvents.AddListener(passPlay.HandleInputMode);
            // The panels object is both set on the controller and kept in a local, since the menu
            // built at the end is stored on it.
            var panels = root.AddComponent<BattleboardUIController>().panels = Child(root, "Panels").AddComponent<BattleboardPanels>();
            root.AddComponent<SoundEffectsController>();
            var actions = root.AddComponent<AppUiCardActions>();

            // Engine.Prefab takes a factory; the card prefab is reused as the zoomer's clone
            // prefab, and the button prefab by every zoom panel and by the choice-effect buttons.
            ui.cardPrefab = Engine.Prefab(() => Card("Card"));
            var buttonPrefab = Engine.Prefab(() => {
                var b = new GameObject("Button");
                b.AddComponent<Button>();
                b.AddComponent<TextSetter>().unityText = b.AddComponent<Text>();
                return b;
            });

            Settings.AddStarfield(root);

            var cards = Child(root, "CardSystem");
            ui.cardSystem = cards.AddComponent<QualeniaCardSystem>();
            // Index i of scrollerInfos describes Places[i]: its location, its player side and the
            // scroller made for it.
            ui.scrollerInfos = new SrScrollerInfo[Places.Length];
            for (var i = 0; i < Places.Length; i++) {
                var scroller = Child(cards, Places[i].name).AddComponent<QualeniaBaseScroller>();
                ui.scrollerInfos[i] = new SrScrollerInfo { Loc = Places[i].loc, Player = Places[i].player, Scroller = scroller };
            }
            // Keeps the GameObjects of the two mission scrollers, found by their names from
            // Places.
            ui.localMissions = ui.cardSystem.GetScroller("MissionsScroller").gameObject;
            ui.remoteMissions = ui.cardSystem.GetScroller("OppMissionsScroller").gameObject;

            // popups and end screens wait hidden
            var zoomer = Child(root, "CardsListZoomer", false).AddComponent<CardsListZoomer>();
            zoomer.gridScroller = Child(zoomer.gameObject, "Grid").AddComponent<QualeniaBaseScroller>();
            // The list zoomer uses the same card prefab as the board.
            zoomer.clonePrefab = ui.cardPrefab;
            Button(zoomer.gameObject, "Close", zoomer.CloseClick);
            ui.wonScreen = EndScreen(root, "WonScreen");
            ui.lostScreen = EndScreen(root, "LostScreen");
            ui.achievementButton = Child(root, "AchievementButton", false);

            // the stars of a campaign mission won: a star and a dimmed star with the challenge's text, each
            var achievements = Child(root, "AchievementPanel").AddComponent<AchievementPanel>();
            achievements.panel = Child(achievements.gameObject, "Panel", false);
            achievements.backdrop = Child(achievements.gameObject, "Backdrop", false).AddComponent<Image>();
            // The four arrays share an index: slot i has its dimmed star, lit star, text and a
            // sound, the sound sitting on the lit star's object.
            achievements.nostars = new GameObject[3];
            achievements.stars = new GameObject[3];
            achievements.text = new Text[3];
            achievements.sounds = new AudioSource[3];
            for (var i = 0; i < 3; i++) {
                achievements.nostars[i] = Child(achievements.panel, "NoStar" + i);
                achievements.nostars[i].AddComponent<RawImage>();
                achievements.stars[i] = Child(achievements.panel, "Star" + i);
                achievements.stars[i].AddComponent<RawImage>();
                achievements.text[i] = Child(achievements.panel, "Text" + i).AddComponent<Text>();
                achievements.sounds[i] = achievements.stars[i].AddComponent<AudioSource>();
            }
            Button(achievements.panel, "Ok", achievements.Done);

            var viewOnly = Child(root, "ZoomCardViewOnly", false).AddComponent<ZoomCardViewOnly>();
            viewOnly.cardImage = Child(viewOnly.gameObject, "CardImage").AddComponent<MeshRenderer>();
            // Closing only deactivates the view-only panel.
            Button(viewOnly.gameObject, "Close", () => viewOnly.gameObject.SetActive(false));

            // the input modes wait inactive; each shows what it holds while it is the board's mode
            var modes = Child(root, "InputModes");
            var zoom = Child(modes, "ZoomCardHandler", false).AddComponent<ZoomCardHandler>();
            // Both zoom panels report closing to the same zoom.OnPanelClose.
            zoom.shipZoomPanelManager = ZoomPanel(root, "ShipZoomPanel", buttonPrefab, zoom.OnPanelClose);
            zoom.baseZoomPanelManager = ZoomPanel(root, "BaseZoomPanel", buttonPrefab, zoom.OnPanelClose);

            // a card's menu: play a card of the hand, acquire one of the trade row
            var playMenu = Menu<CardMenuInput>(modes, "CardMenuInput", zoom, "Play");
            Button(playMenu.menu, "Play", playMenu.PlayTarget);
            var acquireMenu = Menu<CardMenuInputAcquire>(modes, "CardMenuInputAcquire", zoom, "Acquire");
            Button(acquireMenu.menu, "Acquire", acquireMenu.AcquireTarget);
            // Only the acquire menu gets a cost line, with its own Text on the same object.
            acquireMenu.cost = Child(acquireMenu.menu, "Cost").AddComponent<TextSetter>();
            acquireMenu.cost.unityText = acquireMenu.cost.gameObject.AddComponent<Text>();

            // the human's turn: play, use, acquire, attack; the buttons of the turn
            var standard = ui.standardInputMode = Child(modes, "StandardInputMode", false).AddComponent<StandardInputMode>();
            // These buttons hang off the root, not the mode, while the mode keeps references to
            // them; PlayAll and AttackOpponent go to the card actions, EndTurn to the app UI.
            standard.playAllBtn = Button(root, "PlayAll", actions.PlayAll, false).gameObject;
            standard.endTurnBtn = Button(root, "EndTurn", ui.EndTurn, false).gameObject;
            standard.attackOpponent = Button(root, "AttackOpponent", actions.AttackOpponent, false).gameObject;
            // Left click acts and right click zooms in every state; cards of the hand and of the
            // trade row open a menu first, the others act at once.
            State<SrClickHandler>(standard, "Attackable", actions.AttackCard, zoom.ZoomCard);
            State<SrClickHandler>(standard, "Actions", actions.UseCardAbility, zoom.ZoomCard);
            State<SrClickHandler>(standard, "Actions.Scrap", actions.UseCardAbility, zoom.ZoomCard);
            State<SrClickHandler>(standard, "HandScroller.Actions", playMenu.Show, zoom.ZoomCard);
            State<SrClickHandler>(standard, "HandScroller.Actions.Base", playMenu.Show, zoom.ZoomCard);
            State<SrClickHandler>(standard, "CenterRow.Actions", acquireMenu.Show, zoom.ZoomCard);
            State<SrClickHandler>(standard, "CenterRow.Actions.Special", acquireMenu.Show, zoom.ZoomCard);
            State<SrClickHandler>(standard, "Viewable", zoom.ZoomCardViewOnly, zoom.ZoomCard);

            // the other player's turn: the piles and the cards can be looked at
            var wait = ui.nullInputMode = Child(modes, "NullInputMode", false).AddComponent<NullInputMode>();
            // The clicked object is ignored; each state opens its fixed pile. The same four states
            // and Viewable are repeated for the network wait mode below.
            State<ClickHandler>(wait, "ShowOppDeck", go => wait.ShowOppDeck());
            State<ClickHandler>(wait, "ShowMyDiscardPile", go => wait.ShowMyDiscardPile());
            State<ClickHandler>(wait, "ShowOppDiscardPile", go => wait.ShowOppDiscardPile());
            State<ClickHandler>(wait, "ShowMyDeck", go => wait.ShowMyDeck());
            // While waiting, Viewable opens the view-only panel and nothing handles right clicks.
            State<ClickHandler>(wait, "Viewable", viewOnly.ZoomCard);
            var network = Child(modes, "NetworkWaitInputMode", false).AddComponent<NetworkWaitInputMode>();
            // The network wait mode also gets both mission scrollers, looked up by name.
            network.localMissionScroller = ui.cardSystem.GetScroller("MissionsScroller");
            network.remoteMissionScroller = ui.cardSystem.GetScroller("OppMissionsScroller");
            State<ClickHandler>(network, "ShowOppDeck", go => network.ShowOppDeck());
            State<ClickHandler>(network, "ShowMyDiscardPile", go => network.ShowMyDiscardPile());
            State<ClickHandler>(network, "ShowOppDiscardPile", go => network.ShowOppDiscardPile());
            State<ClickHandler>(network, "ShowMyDeck", go => network.ShowMyDeck());
            State<ClickHandler>(network, "Viewable", viewOnly.ZoomCard);

            // picking the targets of an ability; a discard pile opens to pick from it
            var select = actions.selectInputMode = Child(modes, "SelectCardPreInputMode", false).AddComponent<SelectCardPreInputMode>();
            var selectPopup = select.popup = Child(select.gameObject, "Popup").AddComponent<SelectCardPreInputPopup>();
            selectPopup.anchorScript = selectPopup.gameObject.AddComponent<AnchorScript>();
            selectPopup.description = Label(selectPopup.gameObject, "Description");
            // The popup keeps the OK button object and a Text under it; Cancel is wired but not
            // stored.
            selectPopup.okButton = Button(selectPopup.gameObject, "Ok", select.SelectionIsDone).gameObject;
            selectPopup.okButtonText = Label(selectPopup.okButton, "Text");
            Button(selectPopup.gameObject, "Cancel", select.Cancel);
            foreach (var state in new[] { "Selectable", "Selected" }) {
                // Clicks in both Selectable and Selected go to SelectCard; each of the two
                // handlers may select a single card from a discard pile and re-anchors the popup
                // with SetAnchors(true) when a discard pile opens.
                var click = State<SrClickHandler>(select, state, select.SelectCard);
                click.allowSingleDiscardSelect = true;
                click.DiscardOpened.AddListener(go => select.SetAnchors(true));
            }

            // the discards the other player made this player make
            var discard = actions.discardInputMode = Child(root, "DiscardCardInputMode").AddComponent<DiscardCardInputMode>();
            discard.inputMode = Child(discard.gameObject, "DiscardInput", false).AddComponent<QualeniaInputMode>();
            var panel = discard.inputMode.gameObject;
            discard.anchor = panel.AddComponent<AnchorScript>();
            discard.descriptionText = Label(panel, "Description");
            // OK runs discard.Done; the button and its Text label are kept on the mode.
            discard.okButton = Button(panel, "Ok", discard.Done).gameObject;
            discard.okText = Label(discard.okButton, "Text");
            discard.discardScroller = ui.cardSystem.GetScroller("Player.Discard");
            // Both states use plain ClickHandler, so they get QualeniaInputAssignment.
            State<ClickHandler>(discard.inputMode, "Selectable", discard.SelectCard);
            State<ClickHandler>(discard.inputMode, "Selected", discard.SelectCard);

            // the choices of a card: as cards to pick, or as buttons under the zoomed card
            var images = Child(modes, "ChoiceHandlerImages", false).AddComponent<ChoiceHandlerImages>();
            actions.imagesChoiceInputMode = images;
            // Three scrollers under the images mode: Home holds the choice cards, Ships and Bases
            // are separate.
            images.homeScroller = Child(images.gameObject, "Home").AddComponent<QualeniaBaseScroller>();
            images.ShipsScroller = Child(images.gameObject, "Ships").AddComponent<QualeniaBaseScroller>();
            images.BasesScroller = Child(images.gameObject, "Bases").AddComponent<QualeniaBaseScroller>();
            images.choices = new GameObject[3];
            for (var i = 0; i < images.choices.Length; i++) {
                // Each choice is a full card object placed under the home scroller.
                var choice = images.choices[i] = Card("Choice" + i);
                choice.transform.SetParent(images.homeScroller.transform, false);
                // Copies the loop index so each listener keeps its own value; capturing i would
                // hand every listener 3, its value after the loop.
                var idx = i;
                choice.AddComponent<Button>().onClick.AddListener(() => images.OnButtonClick(idx));
            }
            Button(images.gameObject, "Cancel", images.Cancel);
            var buttons = Child(modes, "ChoiceHandlerButtons", false).AddComponent<ChoiceHandlerButtons>();
            actions.buttonsChoiceInputMode = buttons;
            // The choice-button mode gets its own pair of ship and base panels, closed through its
            // OnPanelClose.
            buttons.shipZoomPanelManager = ZoomPanel(root, "ShipChoicePanel", buttonPrefab, buttons.OnPanelClose);
            buttons.baseZoomPanelManager = ZoomPanel(root, "BaseChoicePanel", buttonPrefab, buttons.OnPanelClose);
            var choiceEffect = actions.choiceEffectInputMode = Child(modes, "ChoiceEffectInputMode", false).AddComponent<ChoiceEffectInputMode>();
            choiceEffect.layout = Child(choiceEffect.gameObject, "Buttons");
            choiceEffect.buttonPrefab = Child(choiceEffect.gameObject, "ButtonPrefab").AddComponent<PrefabManager>();
            choiceEffect.buttonPrefab.prefab = buttonPrefab;
            choiceEffect.buttonPrefab.target = choiceEffect.layout;

            // a question over the board
            var prompt = ui.messageBoxInputMode = Child(modes, "MessageBoxInputMode", false).AddComponent<MessageBoxInputMode>();
            var popup = prompt.popup = Child(prompt.gameObject, "Popup").AddComponent<MessageBoxInputPopup>();
            Button(popup.gameObject, "Yes", prompt.YesClicked);
            // The popup keeps the No button's object; Yes only has its click wired.
            popup.noButton = Button(popup.gameObject, "No", prompt.NoClicked).gameObject;

            // the tutorial: its script's messages and highlights, and the one move at a time it lets the player make
            var tutorial = Child(root, "Tutorial").AddComponent<TutorialGameController>();
            tutorial.selectInputMode = select;
            tutorial.narrationAudioSource = tutorial.gameObject.AddComponent<AudioSource>();
            // The highlights keep this order: index 0 hand, 1 trade row, 2 opponent.
            var highlights = new[] { "HandHighlight", "TradeRowHighlight", "OpponentHighlight" };
            tutorial.highlights = new GameObject[highlights.Length];
            for (var i = 0; i < highlights.Length; i++) {
                tutorial.highlights[i] = Child(tutorial.gameObject, highlights[i]);
            }
            // The zoom canvas holds a card image and a Close button calling Unzoom; the image's
            // transform is kept as well.
            tutorial.zoomCanvas = Child(tutorial.gameObject, "Zoom");
            tutorial.zoomImage = Child(tutorial.zoomCanvas, "CardImage").AddComponent<RawImage>();
            tutorial.zoomCardTransform = tutorial.zoomImage.transform;
            Button(tutorial.zoomCanvas, "Close", tutorial.Unzoom);
            // The tutorial's message mode has a Yes button only.
            var message = tutorial.msgBoxInput = Child(modes, "TutorialMessage", false).AddComponent<MessageBoxInputMode>();
            message.popup = Child(message.gameObject, "Popup").AddComponent<MessageBoxInputPopup>();
            Button(message.popup.gameObject, "Yes", message.YesClicked);
            var lesson = tutorial.inputMode = Child(modes, "TutorialInputMode", false).AddComponent<TutorialInputMode>();
            lesson.popup = Child(lesson.gameObject, "Popup").AddComponent<MessageBoxInputPopup>();
            lesson.activer = Child(lesson.gameObject, "Conditions").AddComponent<ConditionActiver>();
            // The lesson's EndTurn and AttackOpponent buttons sit under its ConditionActiver,
            // wired to the same calls as in the standard mode.
            Button(lesson.activer.gameObject, "EndTurn", ui.EndTurn, false);
            Button(lesson.activer.gameObject, "AttackOpponent", actions.AttackOpponent, false);
            // The lesson repeats the standard mode's play, acquire, ability and attack states,
            // plus Zoom and DragToPlayOverride states handled by the tutorial.
            State<SrClickHandler>(lesson, "HandScroller.Actions", playMenu.Show, zoom.ZoomCard);
            State<SrClickHandler>(lesson, "CenterRow.Actions", acquireMenu.Show, zoom.ZoomCard);
            State<SrClickHandler>(lesson, "Actions", actions.UseCardAbility, zoom.ZoomCard);
            State<SrClickHandler>(lesson, "Attackable", actions.AttackCard, zoom.ZoomCard);
            State<ClickHandler>(lesson, "Zoom", tutorial.ZoomCard);
            State<ClickHandler>(lesson, "DragToPlayOverride", tutorial.PlayCardTargetOverride);

            // Without an OnlineInfoManager in the scene, settings stays null and is passed on as
            // null to the menu and network calls.
            var online = Object.FindObjectOfType<OnlineInfoManager>();
            var settings = online == null ? null : online.settings;
            panels.gameMenu = AddMenu(root, ui, settings);
            AddOnline(root, ui, network, settings);
        }

        // the end of a game won or lost: its OK goes back to the main menu
        static GameObject EndScreen(GameObject root, string name) {
            // Used for both WonScreen and LostScreen; only its GameObject is returned.
            var screen = Child(root, name, false).AddComponent<EndGameScreen>();
            screen.wonCard = Child(screen.gameObject, "WonCard").AddComponent<GuiImage>();
            screen.rewardsLabel = Child(screen.gameObject, "Rewards").AddComponent<GuiLabel>();
            ImguiButton(screen.gameObject, "Ok", "OK", screen.gameObject, "Ok");
            return screen.gameObject;
        }

        // The in-game menu, opened by its button on the board: the battle's turn and objective, the expansions
        // in play, the opponent of an online game; the log, leaving the game, conceding it where the mode
        // allows, closing the menu. The log shows what the game has said, until it is closed.
        static GameMenuUI AddMenu(GameObject root, AppUi ui, WwwCallSettings settings) {
            // menu.Ui holds the AppUi, menu.ui the Menu child object; the labels and buttons go
            // under the latter.
            var menu = Child(root, "GameMenu").AddComponent<GameMenuUI>();
            menu.Ui = ui;
            menu.ui = Child(menu.gameObject, "Menu", false);
            menu.TurnLabel = Label(menu.ui, "Turn");
            menu.MainLabel = Label(menu.ui, "Main");
            menu.OnlineLabel = Label(menu.ui, "Online");
            // The profile call is built with the same settings as the online calls, targeting
            // /game/profile.
            menu.getProfileCall = Call(menu.gameObject, "/game/profile", settings);
            // the expansions in play, only shown: a locked one opens no store from the board, its screen helper is off
            menu.ui.AddComponent<ScreenHelper>().enabled = false;
            menu.expansions = Expansions(menu.ui, string.Empty);
            menu.expansions.displayOnly = true;
            menu.LogButton = Button(menu.ui, "Log", menu.ShowGameLog).gameObject;
            menu.LeaveButton = Button(menu.ui, "Leave", menu.LeaveGame).gameObject;
            // Closes the menu and switches the board to NullInput before the concede move runs for
            // the local player's id.
            menu.ConcedeButton = Button(menu.ui, "Concede", () => {
                menu.CloseMenu();
                ui.NullInput();
                ui.gameController.ExecuteMove(new ConcedeMove(ui.LocalPlayer.PlayerId));
            }).gameObject;
            Button(menu.ui, "Close", menu.CloseMenu);
            // The button that opens the menu sits on the root, outside the Menu object.
            Button(root, "MenuButton", menu.ShowMenu);

            var log = menu.LogScript = Child(root, "GameLog", false).AddComponent<GameLogScript>();
            log.logText = Label(log.gameObject, "Text");
            // Closing the log only deactivates its object.
            Button(log.gameObject, "Close", () => log.gameObject.SetActive(false));
            return menu;
        }

        // An online game: the controller that sends the local player's moves, and the network board with its
        // channel to the server (the poller, the sender and the game's websocket), the clocks of a realtime game,
        // the Next Game and Leave buttons, and the handler that takes the notifications about this game.
        static void AddOnline(GameObject root, AppUi ui, NetworkWaitInputMode waitMode, WwwCallSettings settings) {
            // The controller and the network board below share the same wait mode.
            root.AddComponent<NetworkGameController>().networkWaitMode = waitMode;

            var board = Child(root, "NetworkBattleBoard").AddComponent<NetworkBattleBoard>();
            board.board = ui;
            board.networkWaitMode = waitMode;
            var network = board.networkManager = Child(board.gameObject, "Network").AddComponent<com.belvaro.rtnetwork.RTNetworkManager>();
            // An out-of-sync report from the network manager goes to the board's
            // OnAbnormalSituation.
            network.onOutOfSyncError.AddListener(board.OnAbnormalSituation);
            // Poller and sender each get their own call object, /game/poll and /game/send, placed
            // on the Network object with the same settings.
            Child(network.gameObject, "Poller").AddComponent<SrPoller>().wwwCall = Call(network.gameObject, "/game/poll", settings);
            Child(network.gameObject, "Sender").AddComponent<SrSender>().wwwCall = Call(network.gameObject, "/game/send", settings);
            var receiver = Child(network.gameObject, "Receiver").AddComponent<SrReceiver>();
            // The websocket component sits on the receiver's object; its problem indicator is a
            // child of the root.
            receiver.wsUnity = receiver.gameObject.AddComponent<com.belvaro.rtnetwork.WebSocketUnity>();
            receiver.websocketsProblemIndicator = Child(root, "WebsocketsProblem", false);

            var timers = board.Timer = Child(root, "Timers").AddComponent<RealtimeTimerManager>();
            // Two clocks, one per side, held by the timer manager that the board keeps as Timer.
            timers.PlayerTimer = Child(timers.gameObject, "PlayerTimer", false).AddComponent<BattleboardClock>();
            timers.OpponentTimer = Child(timers.gameObject, "OpponentTimer", false).AddComponent<BattleboardClock>();

            var next = Child(root, "NextGame", false).AddComponent<NextGameButtonScript>();
            next.networkManager = network;
            // board.GameItem is read when Next is clicked, not while building, so the game id can
            // be set later.
            next.actualButton = Button(next.gameObject, "Next", () => ui.GoNextGame(board.GameItem.GameId)).gameObject;
            next.waitObject = Child(next.gameObject, "Wait");
            board.nextGameButton = next.gameObject;
            // Leave goes through BackToMainMenu and is stored on the board.
            board.leaveButton = Button(root, "Leave", ui.BackToMainMenu, false).gameObject;

            Child(root, "Notifications").AddComponent<BattleboardNotificationsHandler>().priority = 10;
        }
    }
}
