using static MyUtils;
using UnityEngine;

public class V_LinkedList {

    // First node in the linked list
    public V_LinkedListNode head;
    // Last node in the linked list
    public V_LinkedListNode last;

    // Amount of nodes in linked list
    public int count;

    // Constructor
    public V_LinkedList() {
        head = null;
        last = null;
        count = 0;
    }
    

    // Adds a new node at the end of the linked list
    public V_LinkedListNode AddLast(V_Object vObject) {
        // Duplicates are not checked; adding the same object twice stores two nodes and Remove
        // drops only the first.
        V_LinkedListNode n = new V_LinkedListNode(vObject);

        // First one to be added
        if(head == null) {
            head = n;
            last = n;
        }
        else {
            last.next = n;
            n.prev = last;
            last = n;
        }
        count++;
        return n;
    }

    // Removes the node at a given value
    public void Remove(V_Object vObject) {
        // Linear search by reference, so removal is O(n) in the list length.
        V_LinkedListNode node = Find(vObject);

        if(node != null) {
            // Only one
            if(count == 1) {
                head = null;
                last = null;
                count--;
            }
            else if(node == head) {
                head = node.next;
                if(head != null) head.prev = null;
                count--;
            }
            else if(node == last) {
                node.prev.next = null;
                last = node.prev;
                count--;
            }
            else {
                node.prev.next = node.next;
                node.next.prev = node.prev;
                count--;
            }
        }
    }


    // Find the node at a value
    // If it is not in the list, it will return null
    public V_LinkedListNode Find(V_Object vObject) {

        for(V_LinkedListNode n = head; n != null; n = n.next) {
            if(n.vObject == vObject) return n;
        }

        return null;
    }



    // Convert list onto Array of T, for compatibility
    public V_Object[] ToArray() {
        // Sized from count, so count must always match the node total or this writes past the end
        // or leaves null slots.
        V_Object[] objectArr = new V_Object[count];

        V_LinkedListNode node = head;
        int i = 0;
        while(node != null) {
            objectArr[i] = node.vObject;
            node = node.next;
            i++;
        }

        return objectArr;
    }
}

public class V_LinkedListNode {
    public V_LinkedListNode prev;
    public V_LinkedListNode next;
    public V_Object vObject;

    public V_LinkedListNode(V_Object vObject) {
        this.vObject = vObject;
    }
}
