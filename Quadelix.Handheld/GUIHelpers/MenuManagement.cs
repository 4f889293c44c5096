/*
 * Builds and keeps the GUI's device menus: DeviceList with one item per player, plus Copy and Move
 * submenus that list players as targets. manageMenus adds each device name once; when
 * selectedDevice is 0 it checks the item, and otherwise it adds the name to CopyList and MoveList.
 * OnFirstDeviceAdded fires while DeviceList is still empty. GetPlaylistContextMenu builds the
 * playlist context menu and swaps in fresh CopyList and MoveList submenus from
 * resetPlaylistCopyMenus. Location finds items by their text.
 */
using System;

namespace Quadelix.GUIHelpers
{
    public class MenuManagement
    {
        /// <summary>
        /// A public delegate field, not an event: manageMenus raises it when DeviceList has no
        /// items yet, before the new item is added.
        /// </summary>
        public EventHandler OnFirstDeviceAdded;
        #region "Properties"

        private System.Windows.Forms.MenuItem _DeviceList = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem _CopyList = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem _MoveList = new System.Windows.Forms.MenuItem();
        internal System.Windows.Forms.MenuItem DeviceList
        {
            get { return _DeviceList; }
            set { _DeviceList = value; }
        }
        internal System.Windows.Forms.MenuItem CopyList
        {
            get { return _CopyList; }
            set { _CopyList = value; }
        }
        internal System.Windows.Forms.MenuItem MoveList
        {
            get { return _MoveList; }
            set { _MoveList = value; }
        }

        /// <summary>
        /// Counts DeviceList items, so it rises by one for each distinct device name passed to
        /// manageMenus.
        /// </summary>
        internal int DevicesConnected
        {
            get
            {
                return DeviceList.MenuItems.Count;
            }

        }

        #endregion

        private bool MenuItemExists(System.Windows.Forms.MenuItem m, string sMenuItemName)
        {
            // Matching is by exact, case-sensitive item text.
            return Location(m, sMenuItemName) > -1;

        }

        /// <summary>
        /// return the location of the menu item being searched via a string
        /// </summary>
        /// <param name="m"></param>
        /// <param name="menuItemName"></param>
        /// <returns></returns>
        // @HELPER
        public int Location(System.Windows.Forms.MenuItem m, string menuItemName)
        {
            // Returns the zero-based index of the first item whose Text equals the name, or -1 if
            // none does; e.g. items Kitchen and Lounge give 1 for Lounge and -1 for Hall.
            bool bDoesItemExist = false;
            int iLocation = 0;
            foreach (System.Windows.Forms.MenuItem Item in m.MenuItems)
            {

                if (Item.Text == menuItemName)
                {
                    bDoesItemExist = true;
                    break;
                }
                iLocation++;
            }

            if (bDoesItemExist == false)
                iLocation = -1;

            return iLocation;
        }

        // @HELPER
       internal void manageMenus(string deviceName, int selectedDevice, EventHandler deviceClicked, EventHandler deviceContextClicked)
        {
            // notify when the first device is added
            if ((DevicesConnected == 0) && (OnFirstDeviceAdded != null))
            {
                OnFirstDeviceAdded(this, EventArgs.Empty);
            }
            // A name already in DeviceList is ignored, so repeated calls with the same name add no
            // duplicates to any of the three menus.
            if (!MenuItemExists(DeviceList, deviceName))
            {
                // create a new MenuItem
                System.Windows.Forms.MenuItem deviceItem = CreateMenuItem(deviceName, deviceClicked);
                try
                {
                    DeviceList.MenuItems.Add(deviceItem);

                    // select the first device
                    if (selectedDevice == 0)
                    {
                        deviceItem.Checked = true;
                    }
                    else
                    {
                        // another player: a target to copy or move the playlist to
                        CopyList.MenuItems.Add(CreateMenuItem(deviceName, deviceContextClicked));
                        MoveList.MenuItems.Add(CreateMenuItem(deviceName, deviceContextClicked));
                    }
                 }
                catch (Exception ex)
                {
                    string ErrorMessage = ex.Message;
                }
            }
        }

       // @HELPER
       internal System.Windows.Forms.MenuItem resetPlaylistCopyMenus(System.Windows.Forms.MenuItem miContextMenu, System.Windows.Forms.Menu miDevicesList, EventHandler deviceContextClick)
       {
           // remove all menu items 
           
           miContextMenu.MenuItems.Clear();

           // add every device except the currently checked one
           foreach (System.Windows.Forms.MenuItem mnCounter in DeviceList.MenuItems)
           {
               // The checked item is the current player, so it never becomes its own target; with
               // no item checked, every device is listed.
               if (mnCounter.Checked == false)
               {                   
                   miContextMenu.MenuItems.Add(CreateMenuItem(mnCounter.Text, deviceContextClick));
               }
           }
           // Returns the same MenuItem it was given, after clearing and refilling it.
           return miContextMenu;
       }

       // @HELPER
       internal System.Windows.Forms.ContextMenu GetPlaylistContextMenu(EventHandler deleteFromPlaylist, EventHandler clearPlaylist, EventHandler playNow, System.Windows.Forms.MenuItem deviceList, EventHandler deviceClick)
        {
            System.Windows.Forms.ContextMenu contextList = new System.Windows.Forms.ContextMenu();

            // now create the different device menus
            contextList.MenuItems.Add(CreateMenuItem("Play Now", playNow));
            contextList.MenuItems.Add(CreateMenuItem("Delete From Playlist", deleteFromPlaylist));
            contextList.MenuItems.Add(CreateMenuItem("Clear Playlist", clearPlaylist));

            System.Windows.Forms.MenuItem contextMove = CreateMenuItem("Move");
            System.Windows.Forms.MenuItem contextCopy = CreateMenuItem("Copy");  
                  
            // Filled with the other players now, so the submenus the context menu shows are the
            // ones that selecting a player refills.
            CopyList = resetPlaylistCopyMenus(CreateMenuItem("PlayList to"), deviceList, deviceClick);
            MoveList = resetPlaylistCopyMenus(CreateMenuItem("PlayList to"), deviceList, deviceClick);
            
            contextMove.MenuItems.Add(MoveList);
            contextCopy.MenuItems.Add(CopyList);

            // The final order is Play Now, Delete From Playlist, Clear Playlist, Copy, Move.
            contextList.MenuItems.Add(contextCopy);
            contextList.MenuItems.Add(contextMove);

            return contextList;
        }

        // @HELPER
        internal static System.Windows.Forms.MenuItem GetActionButtons(EventHandler actionButtonHandler)
        {
            System.Windows.Forms.MenuItem tmpActionMenu = new System.Windows.Forms.MenuItem();
            
            // One handler serves all five actions; the clicked MenuItem arrives as the sender, and
            // its Text names the action.
            tmpActionMenu.MenuItems.Add(CreateMenuItem("Play", actionButtonHandler));
            tmpActionMenu.MenuItems.Add(CreateMenuItem("Pause", actionButtonHandler));
            tmpActionMenu.MenuItems.Add(CreateMenuItem("Next", actionButtonHandler));
            tmpActionMenu.MenuItems.Add(CreateMenuItem("Stop", actionButtonHandler));
            tmpActionMenu.MenuItems.Add(CreateMenuItem("Previous", actionButtonHandler));
            
            tmpActionMenu.Text = "Actions";
            
          return tmpActionMenu;  
        }

        // @HELPER
        internal static  System.Windows.Forms.MenuItem CreateMenuItem(string name)
        {
            System.Windows.Forms.MenuItem i = new System.Windows.Forms.MenuItem();
            i.Text = name;
            return i;
        }

        // @HELPER
        internal static System.Windows.Forms.MenuItem CreateMenuItem(string name, EventHandler ehHandler)
        {
            System.Windows.Forms.MenuItem i = CreateMenuItem(name);
            i.Click += ehHandler;
            return i;
        }
    }
}
