/*
 * An empty class satisfying V_IObjectLogic, which requires no members.
 */
using UnityEngine;

public class V_IObjectLogic_Class : V_IObjectLogic {
}
