using System;
using UnityEngine;

namespace BattleRoyaleTycoon {

    /// <summary>
    /// Per-building weapon type restriction, with change notification and JSON save/load.
    /// </summary>
    public class BuildingWeaponType {

        public event EventHandler OnWeaponItemTypeChanged;

        private V_Item.Type weaponItemType;

        /// <summary>
        /// Holds an item type for the building so it's possible to restrict which weapon types are allowed to be shot
        /// </summary>
        public BuildingWeaponType() {
            // Pistol is the default when no type is given.
            weaponItemType = V_Item.Type.Pistol;
        }

        /// <summary>
        /// Holds an item type for the building so it's possible to restrict which weapon types are allowed to be shot
        /// </summary>
        public BuildingWeaponType(V_Item.Type weaponItemType) {
            this.weaponItemType = weaponItemType;
        }

        public void SetWeaponItemType(V_Item.Type weaponItemType) {
            this.weaponItemType = weaponItemType;
            // Fired only by this setter; the constructors and Load change the type without raising
            // it.
            OnWeaponItemTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        public V_Item.Type GetWeaponItemType() {
            return weaponItemType;
        }

        // Save and Load ===========================================================
        [Serializable]
        private struct SaveObject {
            public V_Item.Type weaponItemType;
        }

        private SaveObject GetSaveObject() {
            return new SaveObject { 
                weaponItemType = weaponItemType,
            };
        }

        public string Save() {
            SaveObject saveObject = GetSaveObject();
            return JsonUtility.ToJson(saveObject);
        }

        public void Load(string saveJson) {
            if (string.IsNullOrEmpty(saveJson)) {
                // Null or empty input becomes an empty object, so Load leaves the enum at its
                // default underlying value rather than throwing.
                saveJson = "{}";
            }
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
            // Assigned directly without raising OnWeaponItemTypeChanged, so listeners must refresh
            // themselves after loading.
            this.weaponItemType = saveObject.weaponItemType;
        }

    }

}
