/*
 * Builds the list of menu entries shown for a parameter group from the connected drive's menu
 * description. SetData always replaces ParameterGroupList with a new collection. It then fills it
 * from one of several sources, chosen by the selected index and by the static CurrentSubmenu,
 * which callers or SetData itself set. An index of "-1" lists the current submenu's children, a
 * hex index range, or the top-level menu. Any other index lists the children of the matching
 * submenu.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model {
    public class ParameterGroupListModel {
        public ParameterGroupListModel()
        {
            
        }
        /// <summary>
        /// Static, so it is shared by every instance. The non "-1" path of SetData fills it only
        /// when it is null.
        /// </summary>
        public static SubMenu CurrentSubmenu { get; set; }
        public static bool IsBackBtnPressed { get; set; }
        public ObservableCollection<GroupListItemModel> ParameterGroupList { get; set; }

        public void SetData(string selectedIndex) {
            try {
                // The collection is replaced rather than cleared, so anything still holding the
                // previous instance does not see the new items.
                this.ParameterGroupList = new ObservableCollection<GroupListItemModel>();
                // "-1" means no new selection, so the list is rebuilt from CurrentSubmenu or, when
                // that gives nothing, from the top-level menu.
                if (selectedIndex.Equals("-1")) {
                    if(CurrentSubmenu?.objectList.Count > 0)
                    {
                        foreach (var subMenu in CurrentSubmenu.subMenus) {
                            ParameterGroupList.Add(new GroupListItemModel {
                                LabelGroupName = subMenu.Name.InnerValue,
                                Index = subMenu.Index
                            });
                        }
                    }
                    else if(CurrentSubmenu?.objectRange !=null)
                    {
                        // Both bounds are read as hex. For example, "10" and "12" give 16 and 18.
                        long MinIndex = Convert.ToInt64(Int64.Parse(CurrentSubmenu.objectRange.AttrMinIndex,   System.Globalization.NumberStyles.HexNumber));
                        long MaxIndex = Convert.ToInt64(Int64.Parse(CurrentSubmenu.objectRange.AttrMaxIndex, System.Globalization.NumberStyles.HexNumber));
                        // The range is inclusive, so 16 to 18 adds three entries with empty labels
                        // and decimal indexes "16", "17" and "18". When the minimum exceeds the
                        // maximum, nothing is added.
                        for (long i = MinIndex;i<= MaxIndex;i++)
                        {
                            ParameterGroupList.Add(new GroupListItemModel
                            {
                                LabelGroupName = "",
                                Index = i.ToString()
                            });
                        }
                    }
                    else
                    {
                        // At top level, only submenus that have nested submenus or objects are
                        // listed. Empty ones are skipped.
                        foreach (var subMenu in DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.MenuList.subMenu)
                    {
                        if (subMenu.subMenus != null && subMenu.subMenus.Count>0)
                        {
                            ParameterGroupList.Add(new GroupListItemModel
                            {
                                LabelGroupName = subMenu.Name.InnerValue,
                                Index = subMenu.Index
                            });
                        }
                        else if (subMenu.objectList.Count>0) 
                        {
                            ParameterGroupList.Add(new GroupListItemModel
                        {
                            LabelGroupName = subMenu.Name.InnerValue,
                            Index = subMenu.Index
                        });
                    }
                    }
                }
                    
                }
                else
                {
                    if (ParameterGroupListModel.CurrentSubmenu == null)
                    {
                        // Looks up the top-level submenu whose Index string equals selectedIndex.
                        // If there is no match, it stays null and the list stays empty.
                        CurrentSubmenu = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.MenuList.subMenu.FirstOrDefault(x => x.Index == selectedIndex);
                    }
                    if(ParameterGroupListModel.CurrentSubmenu?.subMenus != null && CurrentSubmenu?.subMenus.Count > 0)
                    {
                        foreach (var subMenu in CurrentSubmenu.subMenus)
                        {
                            // A child is listed if it has nested submenus, objects, or an object
                            // range. Children with none of these are left out.
                            if (subMenu.subMenus.Count > 0 || subMenu.objectList.Count>0)
                            {
                                ParameterGroupList.Add(new GroupListItemModel
                                {
                                    LabelGroupName = subMenu.Name.InnerValue,
                                    Index = subMenu.Index
                                });
                            }
                            else if(subMenu.objectRange!=null)
                            {
                                ParameterGroupList.Add(new GroupListItemModel
                                {
                                    LabelGroupName = subMenu.Name.InnerValue,
                                    Index = subMenu.Index
                                });
                            }
                        }
                    }
                    else if(CurrentSubmenu?.objectList.Count>0)
                    {
                        foreach (var subMenu in CurrentSubmenu.subMenus)
                        {
                            ParameterGroupList.Add(new GroupListItemModel
                            {
                                LabelGroupName = subMenu.Name.InnerValue,
                                Index = subMenu.Index
                            });
                        }
                    }
                    
                }
            } catch (Exception e) {
                // Only the exception message is logged, tagged with this method's name. Items
                // added before the failure, such as before a non-hex range bound, stay in the
                // list.
                Util.CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message,
                    nameof(this.SetData));
            }
        }
    }
}
