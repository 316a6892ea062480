using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Topten.GuiKit;
using Xunit;

namespace Tests.Ui
{
    [Collection("CommandAuth")]
    public class MainMenuTests
    {
        // Every command the main menu's items name has a handler among the program's command
        // targets (a method marked with its id). The licence gates, which take the items of the
        // features the edition lacks out of the menu, are set aside while it is built, and put back.
        [Fact]
        public void EveryMainMenuItemsCommandHasAHandler()
        {
            var handled = typeof(MainWindow2).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .SelectMany(m => m.GetCustomAttributes<CommandAttribute>())
                .Select(a => a.id)
                .ToHashSet();

            var gates = typeof(CommandAuth).GetField("_disabledCommands", BindingFlags.Static | BindingFlags.NonPublic);
            var gated = gates.GetValue(null);
            gates.SetValue(null, new HashSet<string>());
            Menu menu;
            try
            {
                menu = Cantabile.MainMenu.Create();
            }
            finally
            {
                gates.SetValue(null, gated);
            }

            Assert.Empty(Commands(menu).Except(handled));
        }

        static IEnumerable<string> Commands(Menu menu)
        {
            return menu.Items.SelectMany(x => x is Menu sub ? Commands(sub) : x is MenuItem item && item.Id != null ? new[] { item.Id } : new string[0]);
        }
    }
}
