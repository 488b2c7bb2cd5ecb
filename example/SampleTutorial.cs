// The host's part: SampleScene's tutorials (the dispatcher's steps on days 1 and 2) and the campaign's endings.
using SpaceWash.Endings;
using SpaceWash.Messages;
using SpaceWash.Tutorials;
using UnityEngine;

namespace SpaceWash.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// This reads _days, _jet, _player, _endingChoice, _statistics and _reportPanel, which are
        /// set before it, so it runs last in BuildSampleScene.
        /// </summary>
        private static void BuildSampleTutorial()
        {
            var tutorial = new GameObject("TutorialManager");
            var spawner = tutorial.AddComponent<MessageSpawner>();
            // The bubbles appear ahead and to the right of the start; the dispatcher speaks from above the terminal.
            Transform point = new GameObject("TutorialMessagePoint").transform;
            point.position = new Vector3(1.2f, 2.3f, 4f);
            Transform dispatcher = new GameObject("Dispatcher").transform;
            dispatcher.position = new Vector3(-1.3f, 2.2f, 2.3f);
            // The prefab is built with continueHint true, so both its world and screen views carry
            // the continue hint.
            spawner.Set(("_prefab", BuildMessagePrefab<TutorialMessage>("TutorialMessage", true)), ("_spawnPoint", point), ("_source", dispatcher));

            Sprite avatar = Art.Sprite("DispatcherAvatar");
            // Each call makes a new MessageInfo, all sharing the name "TutorialMessage" and the
            // dispatcher's name and avatar.
            MessageInfo Message(string text)
            {
                var message = ScriptableObject.CreateInstance<MessageInfo>();
                message.name = "TutorialMessage";
                message.CharacterName = "Диспетчер";
                message.Avatar = avatar;
                message.Text = text;
                return message;
            }
            // Steps default to TutorialRequirement.None; three of the first day's six steps set a
            // requirement.
            TutorialStep Step(string text, TutorialRequirement requirement = TutorialRequirement.None) =>
                new TutorialStep { Message = Message(text), SpawnPoint = point, Source = dispatcher, Requirement = requirement };
            MessageInfo excellent = Message("Отличная работа вчера! Клиенты в восторге: о нашей мойке уже говорят по всей системе.");
            MessageInfo good = Message("Неплохая первая смена. Продолжайте в том же духе.");
            MessageInfo poor = Message("Вчера клиенты остались недовольны. Сегодня придётся постараться.");

            // The second day opens with the same good instance that is also passed as
            // _goodGreeting.
            tutorial.AddComponent<TutorialManager>().Set(
                ("_days", _days),
                ("_messageSpawner", spawner),
                ("_waterJet", _jet),
                ("_playerBody", _player.GetComponent<Rigidbody>()),
                ("_firstDaySteps", new[]
                {
                    Step("Добро пожаловать на космическую мойку! Я диспетчер смены и помогу вам освоиться."),
                    Step("Зажмите левую кнопку мыши, чтобы пустить воду из водомёта.", TutorialRequirement.FireWater),
                    Step("Колесо мыши меняет напор: прибавьте его, а затем убавьте.", TutorialRequirement.ChangePressureBothWays),
                    Step("Отдача водомёта может поднять вас: направьте струю вниз на большом напоре.", TutorialRequirement.Jetpack),
                    Step("Корабли причаливают прямо впереди. Отмойте корабль, затем наведите прицел на «Отправить» на терминале слева и нажмите левую кнопку мыши."),
                    Step("Правая кнопка мыши подтягивает вас по шлангу к колонке. Удачной смены!"),
                }),
                ("_secondDaySteps", new[]
                {
                    new TutorialStep { Message = good, SpawnPoint = point, Source = dispatcher },
                    Step("Сегодня клиентов больше. Улучшения оборудования покупаются на терминале за заработанные деньги."),
                }),
                ("_excellentGreeting", excellent),
                ("_goodGreeting", good),
                ("_poorGreeting", poor));

            // The campaign takes the choice panel. Then the choice panel and the report panel are
            // given the campaign, so each side holds the other.
            var campaign = new GameObject("CampaignEndings").AddComponent<CampaignEndings>().Set(
                ("_days", _days),
                ("_statistics", _statistics),
                ("_choice", _endingChoice),
                ("_endings", Scenes.Endings));
            _endingChoice.Set(("_campaign", campaign));
            // _reportPanel already got _days and _statistics in BuildSampleShips; this only adds
            // the campaign.
            _reportPanel.Set(("_campaign", campaign));
        }
    }
}
